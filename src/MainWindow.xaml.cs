/*
 * Fills the grid with generated rows and keeps them under constant change. A background worker
 * rewrites random salaries and posts change notifications to the UI thread through the dispatcher.
 * A 200 ms dispatcher timer refreshes group summaries one step per tick. With one grouping level
 * it steps through the top-level group rows. With deeper grouping, rowUpdateList holds one
 * position per level and RefreshSummaries advances it like a nested counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using Infragistics.Controls.Grids;
using Infragistics.Controls.Grids.Primitives;
using System.Windows.Threading;

namespace RefreshGroupSummaries
{
    public partial class MainWindow : Window
    {
        SampleData data = new SampleData();
        /// <summary>
        /// Entry n is the index of the next row to visit in the level-n row collection. Its length
        /// is kept equal to the grouping depth in timer_Tick.
        /// </summary>
        List<int> rowUpdateList = new List<int>();
        /// <summary>
        /// Used only when exactly one column is grouped.
        /// </summary>
        int groupToUpdate = 0;
        int rowToUpdate = 0;

        public MainWindow()
        {
            InitializeComponent();
            xamGrid1.ItemsSource = data;

            System.ComponentModel.BackgroundWorker updateDataWorker = new BackgroundWorker();
            updateDataWorker.DoWork += (object s, DoWorkEventArgs e) =>
            {
                Random rnd = new Random();

                while (true) // infinite loop
                {
                    List<int> updatedIndexes = new List<int>();
	                for (int i = 0; i < 50; i++)
	                {
		                // The same index can be drawn more than once in a batch, so an item may be
		                // notified twice.
		                int rndX = rnd.Next(0, data.Count);
		                updatedIndexes.Add(rndX);
		                // This write runs on the worker thread and raises no notification itself.
		                // The notification for it is queued just below.
		                data[rndX].salary = Math.Round(rnd.NextDouble() * 10000.0, 2);
	                }

                    // BeginInvoke queues the notifications without waiting, so the worker goes on
                    // to the next batch while the UI thread raises PropertyChanged.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            foreach (int i in updatedIndexes)
                                this.data[i].OnPropertyChanged("salary");
                        }));

                    System.Threading.Thread.Sleep(100);
                }
            };
            updateDataWorker.RunWorkerAsync();

            // Group refresh summary
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            int levels = this.xamGrid1.GroupBySettings.GroupByColumns.Count;
            if (levels > 1)
            {
                // rowUpdateList holds one index per grouping level; a new level starts at 0.
                while (rowUpdateList.Count < levels)
                    rowUpdateList.Add(0);
                if (rowUpdateList.Count > levels)
                    rowUpdateList.RemoveRange(levels, rowUpdateList.Count - levels);
                RefreshSummaries(this.xamGrid1.Rows, 0);
                return;
            }

            if (this.xamGrid1.GroupBySettings.GroupByColumns.Count > 0)
            {
                // The group count can shrink between ticks, for example after regrouping, so the
                // position is clamped before it is used as an index.
                if (groupToUpdate >= this.xamGrid1.Rows.Count)
                    groupToUpdate = 0;

                GroupByRow row = this.xamGrid1.Rows[groupToUpdate] as GroupByRow;
                // Refreshes through the manager of the group's first child row, which covers the
                // summaries of the group's children.
                row.Rows[0].Manager.RefreshSummaries();

                groupToUpdate++;
                if (groupToUpdate >= this.xamGrid1.Rows.Count)
                    groupToUpdate = 0;
            }
        }

        /// <summary>
        /// Returns false when this level's position has run past the end. It then resets that
        /// position and advances the parent's. Example: with two levels and top groups A and B of
        /// three subgroups each, the list goes [0,0], [0,1], [0,2], [0,3]. On the next tick it
        /// becomes [1,0], and the false result makes the caller refresh A's own level.
        /// </summary>
        private bool RefreshSummaries(RowCollection rc, int level)
        {
            // group rows do not have summaries update. but their children do
            int i = rowUpdateList[level];
            if (i >= rc.Count)
            {
                rowUpdateList[level] = 0;
                if(level > 0)
                    rowUpdateList[level-1] = rowUpdateList[level-1]+1;
                return false;
            }

            Row r = rc[i];
            // At the deepest level, each tick refreshes one group and moves on.
            if (level == rowUpdateList.Count - 1)
            {
                GroupByRow gbr = r as GroupByRow;
                if (gbr != null && gbr.Rows.Count > 0)
                {
                    gbr.Rows[0].Manager.RefreshSummaries();
                }
                rowUpdateList[level]=i+1;
            }
            else
            {
                GroupByRow gbr = r as GroupByRow;
                if (gbr != null && gbr.Rows != null && gbr.Rows.Count > 0)
                {
                    if (!RefreshSummaries(gbr.Rows, level + 1))
                    {
                        // Runs once the children are exhausted, refreshing summaries at this
                        // group's own level.
                        gbr.Manager.RefreshSummaries();
                    }
                }
            }
            return true;
        }

        private void xamGrid1_ColumnAutoGenerated(object sender, Infragistics.Controls.Grids.ColumnAutoGeneratedEventArgs e)
        {
            (e.Column as Column).GroupByItemTemplate = this.FindResource("groupByItemTemplate") as DataTemplate;
        }
    }

    public class SampleDataItem : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The property setters do not call this, so changes show only when it is called
        /// explicitly.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private string _name;
        private string _department;
        private double _salary;
        private string _email;

        public string name { get { return this._name; } set { this._name = value; } }
        public string department { get { return this._department; } set { this._department = value; } }
        /// <summary>
        /// CompareExchange with equal arguments returns the current value atomically and leaves it
        /// unchanged, so reads stay consistent with the worker thread's writes.
        /// </summary>
        public double salary { get { return Interlocked.CompareExchange(ref this._salary, 0.0, 0.0); } set { Interlocked.Exchange(ref this._salary, value); } }
        public string email { get { return this._email; } set { this._email = value; } }
    }

    public class SampleData : ObservableCollection<SampleDataItem>
    {
        public SampleData()
            : base()
        {
            for (int i = 0; i < 1000; i++)
            {
                // i % 100 produces 100 distinct names, 10 items each, which gives grouping by name
                // something to group.
                this.Add(new SampleDataItem() { name = "group " + i%100, department = "Sales", salary = 70000, email = "user@example.com" });
            }
        }
    }
}
