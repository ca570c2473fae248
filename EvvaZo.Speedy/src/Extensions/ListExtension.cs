/*
 * Searches a list of views by exact runtime type from either end, and picks one of two actions by
 * whether a list is null.
 */
namespace EvvaZo.Speedy.Extensions
{
    using System;
    using System.Collections.Generic;

    using Xamarin.Forms;

    internal static class ListExtension
    {
        public static T FindFirst<T>(this IList<View> me) where T : View
        {
            var tType = typeof(T);

            // ReSharper disable once ForCanBeConvertedToForeach
            for (var i = 0; i < me.Count; i++)
            {
                // Exact type comparison: a view whose type only derives from T is not matched.
                if (me[i].GetType() == tType)
                {
                    return (T)me[i];
                }
            }

            // No match yields null, since T is a reference type derived from View.
            return default(T);
        }

        public static T FindLast<T>(this IList<View> me) where T : View
        {
            var tType = typeof(T);

            // ReSharper disable once ForCanBeConvertedToForeach
            for (var i = me.Count - 1; i >= 0; i--)
            {
                if (me[i].GetType() == tType)
                {
                    return (T)me[i];
                }
            }

            return default(T);
        }

        /// <summary>
        /// Runs trueAction when the list is null and falseAction otherwise; neither action receives
        /// the list.
        /// </summary>
        public static void IfNull(this IList<View> me, Action trueAction, Action falseAction)
        {
            if (me == null)
            {
                trueAction();
            }
            else
            {
                falseAction();
            }
        }
    }
}
