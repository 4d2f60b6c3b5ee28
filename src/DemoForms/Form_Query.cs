/*
 * Demonstrates the entity query endpoint with its fields and filter parameters. It covers grouped
 * counts with sorting and field paths, filtering that keeps tree ancestry, and filters written
 * with formatted duration and relative-date values. Every button is always enabled, and the first
 * two create fresh test records on each click before querying, so repeated clicks add more data.
 * The formatted-value buttons first write the format description into the output, escaped with
 * Mask.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ApiSamples.Tools;
using ApiSamples.Forms;
using RC = ApiSamples.Data.Recurrency.DRecurrenceRange;
using WD = ApiSamples.Data.Recurrency.DWeekDays;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiSamples.Data;

namespace ApiSamples.DemoForms
{
    public class Form_Query : Form_BaseDatabaseDemo
    {
        public Form_Query()
        {
            InitializeComponent();

            // All predicates set Enabled to true, since no query depends on earlier state.
            AddButton("Get the number of users grouped and sorted by folders and cities", (i) => i.Enabled = true, button_QuerySortGroupFieldpath_Click);
            AddButton("Get the list of filtered tasks preserving the tree structure", (i) => i.Enabled = true, button_QueryFilteredParents_Click);
            AddButton("Get the list of tasks filtered by duration", (i) => i.Enabled = true, button_QueryFilteredWithFormattedDuration_Click);
            AddButton("Get the list of tasks filtered by relative date", (i) => i.Enabled = true, button_QueryFilteredWithFormattedRelativeDate_Click);
        }

        /// <summary>
        /// Frees the designer container if one exists, then lets the base form dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Form_Query";

            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Makes two folders and four users covering each city-folder pair exactly once. It then
        /// queries users with cnt counting each group, city sorted ascending and fldr following the
        /// folder reference to its name.
        /// </summary>
        void button_QuerySortGroupFieldpath_Click()
        {
            // create test data
            var folder1 = CreateEntityByName("folders", "name", "folder1");
            var folder2 = CreateEntityByName("folders", "name", "folder2");
            CreateUser("api user 1", new { Properties = new { City = "City 2", Folder = folder1.Item1 } });
            CreateUser("api user 2", new { Properties = new { City = "City 1", Folder = folder2.Item1 } });
            CreateUser("api user 3", new { Properties = new { City = "City 2", Folder = folder2.Item1 } });
            CreateUser("api user 4", new { Properties = new { City = "City 1", Folder = folder1.Item1 } });

            // attn: query "grouped" records via API assumes the use of grouping functions like 'count' in fields
            RequestBuilder
                .Create("api/databases/{0}/entities/users/query?fields=cnt:count();city:asc;fldr:folder.name&filter=[city] is not null", DatabaseInfo.Id)
                .Send(this);
        }


        /// <summary>
        /// Builds a tree: Phase 1 with children Phase 11 and Phase 12, and Task 111 under Phase 11,
        /// each child receiving its parent's id. Among these, only Task 111 matches like '%111',
        /// and KeepTreeStructure=1 asks that its place in the tree be kept.
        /// </summary>
        void button_QueryFilteredParents_Click()
        {
            // create sample tasks
            var task1 = CreateEntityByName("task", "name", "Phase 1");
            var task11 = CreateEntityByName("task", "name", "Phase 11", new { Properties = new { Parent = task1.Item1 } });
            var task12 = CreateEntityByName("task", "name", "Phase 12", new { Properties = new { Parent = task1.Item1 } });
            var task111 = CreateEntityByName("task", "name", "Task 111", new { Properties = new { Parent = task11.Item1 } });

            RequestBuilder
                .Create("api/databases/{0}/entities/task/query?fields=name;parent:parent.name&filter=[name] like '%111'&KeepTreeStructure=1", DatabaseInfo.Id)
                .Send(this);

        }


        void button_QueryFilteredWithFormattedDuration_Click()
        {
            HtmlBuilder.AddDiv("Filter with duration value", "red1 fn14");
            HtmlBuilder.AddDiv("format: @D<value><suffix mn|w|d|h|m>".Mask(), "fn14", "margin-left: 20px");

            // Compares estimate with a 12-hour duration literal written in the format shown above.
            RequestBuilder
                .Create("api/databases/{0}/entities/task/query?fields=name;estimate&filter=[estimate] < '@d12h'", DatabaseInfo.Id)
                .Send(this);
        }

        void button_QueryFilteredWithFormattedRelativeDate_Click()
        {
            HtmlBuilder.AddDiv("Filter with date relative value", "red1 fn14", "margin-top: 50px");
            HtmlBuilder.AddDiv("format: @R<kind name>".Mask(), "fn14", "margin-left: 20px");

            // Lists the accepted kind names in a spoiler, one per line; the query below uses the
            // Last6h kind.
            HtmlBuilder.AddSpoiler("Kind name values",
                "None\r\nLastYear\r\nLastQuarter\r\nLastMonth\r\nLastWeek\r\nLast30\r\nLast14\r\nLast7\r\nLast3\r\nYesterday\r\n" +
                "Last6h\r\nLast3h\r\nLast1h\r\nToday\r\nNow\r\nThisWeek\r\nThisMonth\r\nThisQuarter\r\nThisYear\r\n" +
                "Next1h\r\nNext3h\r\nNext6h\r\nTomorrow\r\nNextWeek\r\nNextMonth\r\nNextQuarter\r\nNextYear\r\n");

            RequestBuilder
                .Create("api/databases/{0}/entities/task/query?fields=name;duedate&filter=[duedate] = '@rlast6h'", DatabaseInfo.Id)
                .Send(this);
        }
    }
}
