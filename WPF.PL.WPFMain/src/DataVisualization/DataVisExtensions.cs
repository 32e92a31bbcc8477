namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Small extensions the data-source views call: sorting a bound collection in place and
    /// logging an exception.
    /// </summary>
    public static class DataVisExtensions
    {
        /// <summary>
        /// Sorts the collection in place by the items' CompareTo (a bubble sort through Move), so
        /// bindings holding this collection see the new order.
        /// </summary>
        public static void BubbleSort<T>(this ObservableCollection<T> collection) where T : IComparable
        {
            for (int i = collection.Count - 1; i > 0; i--)
            {
                for (int j = 0; j < i; j++)
                {
                    if (collection[j].CompareTo(collection[j + 1]) > 0)
                    {
                        collection.Move(j, j + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the exception to the program's log with the given text.
        /// </summary>
        public static void WriteException(this Exception ex, string text)
        {
            PrireRia.Utils.Utils.WriteException(ex, text);
        }
    }
}
