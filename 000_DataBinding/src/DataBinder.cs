using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace DataBinding
{
    /// <summary>
    /// Keeps a setter up to date with the value of an expression.
    /// </summary>
    public static class DataBinder
    {
        /// <summary>
        /// Calls the setter with the expression's value at once, then again whenever an
        /// INotifyPropertyChanged object that the expression reads raises a change of the member
        /// it reads. The binding is held only by the event handlers of those objects, so it lives
        /// as long as its sources do.
        /// </summary>
        public static void Bind<TResult>(Action<TResult> setter, Expression<Func<TResult>> expression)
        {
            if (setter == null) throw new ArgumentNullException(nameof(setter));
            if (expression == null) throw new ArgumentNullException(nameof(expression));

            new Binding<TResult>(setter, expression).Refresh();
        }

        private sealed class Binding<TResult> : ExpressionVisitor
        {
            private readonly Action<TResult> _setter;
            private readonly Func<TResult> _getter;
            private readonly Expression _body;

            /// <summary>
            /// The watched sources, each with the member names it is watched for; a null set means
            /// that any change of the source refreshes.
            /// </summary>
            private readonly Dictionary<INotifyPropertyChanged, HashSet<string>> _sources =
                new Dictionary<INotifyPropertyChanged, HashSet<string>>(ReferenceEqualityComparer.Instance);

            public Binding(Action<TResult> setter, Expression<Func<TResult>> expression)
            {
                _setter = setter;
                _getter = expression.Compile();
                _body = expression.Body;
            }

            /// <summary>
            /// Re-wires the sources as the expression reaches them now, then sets the new value. A
            /// source that stays keeps its handler, and its place among the source's handlers.
            /// </summary>
            public void Refresh()
            {
                var previous = new HashSet<INotifyPropertyChanged>(
                    _sources.Keys, ReferenceEqualityComparer.Instance);
                _sources.Clear();

                Visit(_body);

                foreach (var source in previous)
                    if (!_sources.ContainsKey(source)) source.PropertyChanged -= OnSourceChanged;
                foreach (var source in _sources.Keys)
                    if (!previous.Contains(source)) source.PropertyChanged += OnSourceChanged;

                _setter(_getter());
            }

            private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
            {
                // A source dropped by a refresh that ran while it was raising is no longer watched.
                if (_sources.TryGetValue((INotifyPropertyChanged)sender, out var names)
                    && (names == null || names.Contains(e.PropertyName))) Refresh();
            }

            protected override Expression VisitMember(MemberExpression node)
            {
                if (node.Expression != null && Evaluate(node.Expression) is INotifyPropertyChanged source)
                {
                    if (!_sources.TryGetValue(source, out var names))
                        _sources[source] = names = new HashSet<string>();
                    names?.Add(node.Member.Name);
                }
                return base.VisitMember(node);
            }

            /// <summary>
            /// A call can read any member of its target or of its arguments, so a source found
            /// there refreshes on any change.
            /// </summary>
            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                if (node.Object != null) WatchAll(node.Object);
                foreach (var argument in node.Arguments) WatchAll(argument);
                return base.VisitMethodCall(node);
            }

            /// <summary>
            /// A nested lambda's reads depend on its parameters, which have no value here.
            /// </summary>
            protected override Expression VisitLambda<T>(Expression<T> node) => node;

            private void WatchAll(Expression expression)
            {
                if (Evaluate(expression) is INotifyPropertyChanged source) _sources[source] = null;
            }

            /// <summary>
            /// The current value of an expression whose type can raise changes, or null for any
            /// other type. A null link of a member chain is not followed: the chain's value is null.
            /// </summary>
            private static object Evaluate(Expression expression)
            {
                return typeof(INotifyPropertyChanged).IsAssignableFrom(expression.Type)
                    ? EvaluateChain(expression)
                    : null;
            }

            private static object EvaluateChain(Expression expression)
            {
                switch (expression)
                {
                    case ConstantExpression constant:
                        return constant.Value;
                    case MemberExpression member:
                        var instance = member.Expression == null ? null : EvaluateChain(member.Expression);
                        if (member.Expression != null && instance == null) return null;
                        return member.Member is FieldInfo field
                            ? field.GetValue(instance)
                            : ((PropertyInfo)member.Member).GetValue(instance);
                    default:
                        return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object)))
                            .Compile()();
                }
            }
        }
    }
}
