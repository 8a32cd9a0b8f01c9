/*
 * Tests check the sample data's shape: a thousand items that group by name into a hundred groups
 * of ten. They also check that an item's change notice reaches only handlers attached before it is
 * raised.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RefreshGroupSummaries;
using Xunit;

namespace RefreshGroupSummaries.Tests
{
    public class SampleDataTests
    {
        [Fact]
        public void GroupingByNameGivesOneHundredGroupsOfTen()
        {
            SampleData data = new SampleData();

            Assert.Equal(1000, data.Count);
            List<IGrouping<string, SampleDataItem>> groups = data.GroupBy(item => item.name).ToList();
            Assert.Equal(100, groups.Count);
            // GroupBy orders groups by first appearance, so "group 0" must be the first name to
            // appear and "group 99" the last new one.
            Assert.Equal("group 0", groups[0].Key);
            Assert.Equal("group 99", groups[99].Key);
            Assert.All(groups, group => Assert.Equal(10, group.Count()));
        }

        [Fact]
        public void OnPropertyChangedNotifiesListenersOnly()
        {
            SampleDataItem item = new SampleDataItem();
            // Raised before any handler is attached, so it must not throw, and it leaves nothing
            // in names.
            item.OnPropertyChanged("salary");

            List<string> names = new List<string>();
            item.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                Assert.Same(item, sender);
                names.Add(e.PropertyName);
            };
            item.OnPropertyChanged("salary");

            Assert.Equal(new List<string>() { "salary" }, names);
        }
    }
}
