// Stand-in for System.Data.Linq's Table<T> (a LINQ to SQL table): queues inserts and deletes for SubmitChanges and answers LINQ queries over the rows stored so far.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace System.Data.Linq
{
    internal interface ITable { IQueryable Rows(); }

    /// <summary>
    /// Queries see the rows stored by the last SubmitChanges (pending inserts are not seen, pending
    /// deletes still are), read when the query runs, so a query built earlier and run later sees
    /// the rows of that later time. Entities are the context's own instances.
    /// </summary>
    public sealed class Table<TEntity> : IOrderedQueryable<TEntity>, ITable where TEntity : class
    {
        private readonly DataContext context;
        internal readonly DataContext.TableData Data;

        internal Table(DataContext context, DataContext.TableData data) { this.context = context; Data = data; }

        public void InsertOnSubmit(TEntity entity) => context.Queue(Data, entity, true);

        public void InsertAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            ArgumentNullException.ThrowIfNull(entities);
            foreach (var e in entities.ToList()) InsertOnSubmit(e);
        }

        public void DeleteOnSubmit(TEntity entity) => context.Queue(Data, entity, false);

        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity
        {
            ArgumentNullException.ThrowIfNull(entities);
            foreach (var e in entities.ToList()) DeleteOnSubmit(e);
        }

        Type IQueryable.ElementType => typeof(TEntity);
        Expression IQueryable.Expression => Expression.Constant(this);
        IQueryProvider IQueryable.Provider => QueryProvider.Instance;
        IQueryable ITable.Rows() => Data.Rows.Cast<TEntity>().AsQueryable();

        public IEnumerator<TEntity> GetEnumerator() => Data.Rows.Cast<TEntity>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A query built on a Table; it runs in memory each time it is enumerated or executed.</summary>
    internal sealed class Query<T> : IOrderedQueryable<T>
    {
        public Query(Expression expression) { Expression = expression; }
        public Expression Expression { get; }
        public Type ElementType => typeof(T);
        public IQueryProvider Provider => QueryProvider.Instance;
        public IEnumerator<T> GetEnumerator() => QueryProvider.Inner.CreateQuery<T>(QueryProvider.Rewrite(Expression)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Swaps each Table in the expression for its current rows and hands the result to LINQ to
    /// Objects. String == and != compare ignoring case, as SQL CE's default collation does.
    /// </summary>
    internal sealed class QueryProvider : ExpressionVisitor, IQueryProvider
    {
        public static readonly QueryProvider Instance = new QueryProvider();
        public static readonly IQueryProvider Inner = new EnumerableQuery<int>(Array.Empty<int>());
        private static readonly MethodInfo StringEquals = typeof(string).GetMethod(nameof(string.Equals), new[] { typeof(string), typeof(string), typeof(StringComparison) });

        public static Expression Rewrite(Expression e) => Instance.Visit(e);

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new Query<TElement>(expression);

        public IQueryable CreateQuery(Expression expression)
        {
            var element = expression.Type.GetInterfaces().Append(expression.Type)
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
            return (IQueryable)Activator.CreateInstance(typeof(Query<>).MakeGenericType(element), expression);
        }

        public TResult Execute<TResult>(Expression expression) => (TResult)Execute(expression);
        public object Execute(Expression expression) => Inner.Execute(Rewrite(expression));

        protected override Expression VisitConstant(ConstantExpression node)
        {
            if (node.Value is ITable table)
            {
                var rows = table.Rows();
                return Expression.Constant(rows, typeof(IQueryable<>).MakeGenericType(rows.ElementType));
            }
            return node;
        }

        protected override Expression VisitBinary(BinaryExpression node)
        {
            if ((node.NodeType == ExpressionType.Equal || node.NodeType == ExpressionType.NotEqual)
                && node.Left.Type == typeof(string) && node.Right.Type == typeof(string))
            {
                Expression eq = Expression.Call(StringEquals, Visit(node.Left), Visit(node.Right), Expression.Constant(StringComparison.OrdinalIgnoreCase));
                return node.NodeType == ExpressionType.Equal ? eq : Expression.Not(eq);
            }
            return base.VisitBinary(node);
        }
    }
}
