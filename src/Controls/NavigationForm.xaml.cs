/*
 * Gathers the inputs of a route search form: start and end text, the chosen route optimization and
 * the list it is picked from, plus commands to search each end and to swap them. Each value is a
 * dependency property with a plain CLR wrapper, so pages bind them from a view model and this
 * class adds no logic of its own.
 */
using Microsoft.Phone.Maps.Services;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace CarTracking.Controls
{	
	public partial class NavigationForm : UserControl
	{
        /// <summary>
        /// One flag covers every command on the form. It defaults to false because no metadata
        /// supplies another default, and the class itself never reads it.
        /// </summary>
        public static readonly DependencyProperty CommandsCanExecuteProperty = DependencyProperty.Register("CommandsCanExecute", typeof(bool), typeof(NavigationForm), null);
	    public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(String), typeof(NavigationForm), null);
	    /// <summary>
	    /// RouteOptimization comes from the Windows Phone Maps services. Optimizations is the list
	    /// to choose from and SelectedOptimization the current choice, and nothing here checks that
	    /// the choice is in the list.
	    /// </summary>
	    public static readonly DependencyProperty OptimizationsProperty = DependencyProperty.Register("Optimizations", typeof(ObservableCollection<RouteOptimization>), typeof(NavigationForm), null);
	    public static readonly DependencyProperty SearchFromCommandProperty = DependencyProperty.Register("SearchFromCommand", typeof(ICommand), typeof(NavigationForm), null);
	    public static readonly DependencyProperty SearchToCommandProperty = DependencyProperty.Register("SearchToCommand", typeof(ICommand), typeof(NavigationForm), null);
	    public static readonly DependencyProperty SelectedOptimizationProperty = DependencyProperty.Register("SelectedOptimization", typeof(RouteOptimization), typeof(NavigationForm), null);
	    /// <summary>
	    /// SwitchCommand, SearchFromCommand and SearchToCommand stay null until bound, and no code
	    /// in this class runs them.
	    /// </summary>
	    public static readonly DependencyProperty SwitchCommandProperty = DependencyProperty.Register("SwitchCommand", typeof(ICommand), typeof(NavigationForm), null);
	    /// <summary>
	    /// From and To hold raw text; this class neither trims them nor turns them into locations.
	    /// </summary>
	    public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(String), typeof(NavigationForm), null);

	    public NavigationForm() 
		{
			// Required to initialize variables
			InitializeComponent();
		}

        public bool CommandsCanExecute
        {
            get { return (bool)GetValue(CommandsCanExecuteProperty); }
            set { SetValue(CommandsCanExecuteProperty, value); }
        }

        public String From
        {
            get { return (String)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public ObservableCollection<RouteOptimization> Optimizations
        {
            get { return (ObservableCollection<RouteOptimization>)GetValue(OptimizationsProperty); }
            set { SetValue(OptimizationsProperty, value); }
        }

        public ICommand SearchFromCommand
        {
            get { return (ICommand)GetValue(SearchFromCommandProperty); }
            set { SetValue(SearchFromCommandProperty, value); }
        }

        public ICommand SearchToCommand
        {
            get { return (ICommand)GetValue(SearchToCommandProperty); }
            set { SetValue(SearchToCommandProperty, value); }
        }

        public RouteOptimization SelectedOptimization
        {
            get { return (RouteOptimization)GetValue(SelectedOptimizationProperty); }
            set { SetValue(SelectedOptimizationProperty, value); }
        }

        public ICommand SwitchCommand
        {
            get { return (ICommand)GetValue(SwitchCommandProperty); }
            set { SetValue(SwitchCommandProperty, value); }
        }

        public String To
        {
            get { return (String)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }
    }
}
