using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using C1.WPF;
using Xunit;

namespace GasFlowMeters.Tests
{
    public class C1WpfTests
    {
        [Fact]
        public void AggregatingTableGivesOffsetsByIndexAndIndexesByLengthAndFollowsUpdates()
        {
            var table = new AggregatingTable<int, IntSumAggregator>(Enumerable.Range(1, 25));
            Assert.Equal(325, table.TotalLength());
            Assert.Equal(78, table.FindByIndex(12).Offset);

            var found = table.FindByLength(80);
            Assert.Equal(12, found.Index);
            Assert.Equal(78, found.Offset);
            Assert.Equal(25, table.FindByLength(1000).Index);

            table.Update(0, 101);
            Assert.Equal(425, table.TotalLength());
            Assert.Equal(178, table.FindByIndex(12).Offset);

            var heights = new AggregatingTable<double, DoubleSumAggregator>(new[] { 0.5, 1.5, 2.0 });
            Assert.Equal(4.0, heights.TotalLength());
            Assert.Equal(1, heights.FindByLength(1.9).Index);
        }

        [Fact]
        public void OrderedSetJoinsNeighboursAndSplitsOnRemove()
        {
            var set = new C1OrderedSet();
            set.Add(3);
            set.Add(1);
            set.Add(2);
            set.AddRange(7, 5);
            set.Add(4);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, set.ToArray());

            set.RemoveRange(3, 4);
            Assert.Equal(new[] { 1, 2, 5, 6, 7 }, set.ToArray());
            Assert.Equal(5, set.Count);
            Assert.Equal(5, set[2]);
            Assert.DoesNotContain(4, set);
            Assert.Equal("[1,2,5,6,7]", set.ToString());

            var copy = new C1OrderedSet(set);
            set.Remove(6);
            Assert.Equal(new[] { 1, 2, 5, 7 }, set.ToArray());
            Assert.Equal(5, copy.Count);
        }

        [Fact]
        public void RangeAssertRejectsNullEmptyAndFalseArguments()
        {
            Assert.Equal("value", Assert.Throws<ArgumentNullException>(() => RangeAssert.NotNull("value", null)).ParamName);
            Assert.Throws<ArgumentException>(() => RangeAssert.NotEmpty("name", "   ", true));
            Assert.Throws<ArgumentException>(() => RangeAssert.NotEmpty(new int[0]));
            Assert.Throws<ArgumentException>(() => RangeAssert.IsTrue("flag", false));
            Assert.Throws<ArgumentException>(() => RangeAssert.IsFalse("flag", true));

            RangeAssert.NotEmpty("name", "   ");
            RangeAssert.NotEmpty("name", (string)null);
            RangeAssert.NotNull("value", 1);
        }

        [Fact]
        public void CompositeTextUtilsSplitsTextElementsAndFindsTheEdit()
        {
            var symbols = CompositeTextUtils.ConvertToSymbolList("e\u0301x\U0001F600");
            Assert.Equal(new[] { "e\u0301", "x", "\U0001F600" }, symbols);
            Assert.Equal("e\u0301x\U0001F600", CompositeTextUtils.ConvertSymbolListToString(symbols));

            var inserted = CompositeTextUtils.GetTextChange(List("abc"), List("abXc"), 3);
            Assert.Equal(new[] { 2, 1, 0 }, new[] { inserted.Offset, inserted.AddedLength, inserted.RemovedLength });

            var deleted = CompositeTextUtils.GetTextChange(List("abcd"), List("abd"), 2);
            Assert.Equal(new[] { 2, 0, 1 }, new[] { deleted.Offset, deleted.AddedLength, deleted.RemovedLength });

            var replaced = CompositeTextUtils.GetTextChange(List("abc"), List("aXc"), 2);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { replaced.Offset, replaced.AddedLength, replaced.RemovedLength });

            // A repeated letter makes the place ambiguous: the cursor decides it.
            var repeated = CompositeTextUtils.GetTextChange(List("aba"), List("abba"), 2);
            Assert.Equal(1, repeated.Offset);
        }

        [Fact]
        public void PropertyPathSelectorReadsNestedAndIndexedPaths()
        {
            var order = new Order { Customer = new Customer { Name = "Meter works" }, Lines = new List<string> { "gas", "flow" } };

            Assert.Equal("Meter works", C1PropertyPathHelper.CreateSelector<Order, string>("Customer.Name")(order));
            Assert.Equal("flow", C1PropertyPathHelper.CreateSelector<Order, string>("Lines[1]")(order));

            // A row that describes its own columns is read through its type descriptor.
            var table = new System.Data.DataTable();
            table.Columns.Add("Meter", typeof(string));
            table.Rows.Add("SN 4711");
            Assert.Equal("SN 4711", C1PropertyPathHelper.CreateSelector<System.Data.DataRowView, object>("Meter")(table.DefaultView[0]));
        }

        [Fact]
        public void ObservableCollectionAnnouncesEachChangeBeforeAndAfterIt()
        {
            var list = new C1ObservableCollection<string>();
            var seen = new List<string>();
            list.CollectionChanging += (s, e) => seen.Add("changing " + e.Action + " " + list.Count);
            list.CollectionChanged += (s, e) => seen.Add("changed " + e.Action + " " + list.Count);

            list.Add("a");
            list.ResetItems(new[] { "x", "y", "z" });
            list.RemoveAt(0);

            Assert.Equal(new[]
            {
                "changing Add 0", "changed Add 1",
                "changing Reset 1", "changed Reset 3",
                "changing Remove 3", "changed Remove 2"
            }, seen);
            Assert.Equal(new[] { "y", "z" }, list);
        }

        private static IList<string> List(string text)
        {
            return CompositeTextUtils.ConvertToSymbolList(text);
        }

        public class Customer
        {
            public string Name { get; set; }
        }

        public class Order
        {
            public Customer Customer { get; set; }

            public List<string> Lines { get; set; }
        }
    }
}
