/*
 * Defines a named, coloured label that is kept in its own table and is observable for binding.
 * Titles are unique in the database through an index, and Equals also compares pins by title
 * alone. Visibility is a display state that exists only in memory.
 */
using System;
using System.Data.Linq.Mapping;
using GalaSoft.MvvmLight;
using CarTracking.Extensions;
using System.Windows;
using Microsoft.Phone.Data.Linq.Mapping;

namespace CarTracking.Model
{
    [Table]
    [Index(Columns = "Title", IsUnique = true)]
    public class Pin : ObservableObject, IEquatable<Pin>
    {
        public Pin()
        {

        }

        /// <summary>
        /// Color defaults to Black when no colour is given.
        /// </summary>
        public Pin(string title, AccentColor color = AccentColor.Black)
        {
            Title = title;
            Color = color;
        }

        private AccentColor _color;

        [Column]
        public AccentColor Color
        {
            get
            {
                return _color;
            }
            set
            {
                Set(() => Color, ref _color, value);
            }
        }

        private int _id;

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL IDENTITY")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                Set(() => Id, ref _id, value);
            }
        }

        private string _title;

        [Column]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                Set(() => Title, ref _title, value);
            }
        }

        /// <summary>
        /// Not a column: this value is held only in memory.
        /// </summary>
        private Visibility _visibility;
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                Set(() => Visibility, ref _visibility, value);
            }
        }

        /// <summary>
        /// Compares titles in the current culture ignoring case, so "Home" and "HOME" are equal,
        /// and Id and Color are not compared; a null other gives false, and this pin's own Title
        /// must not be null.
        /// </summary>
        public bool Equals(Pin other)
        {
            if (other == null)
                return false;

            return Title.Equals(other.Title, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
