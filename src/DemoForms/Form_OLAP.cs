/*
 * Demo form that queries one OLAP cube of the current database three ways through RequestBuilder:
 * with no settings, up to today, and over a past period grouped by a scale. Each URL keeps a {0}
 * placeholder for the database id, passed to RequestBuilder.Create as its extra argument; the
 * settings suffix is formatted separately and appended first.
 */
namespace ApiSamples.DemoForms
{
    using ApiSamples.Data;
    using ApiSamples.Forms;
    using ApiSamples.Tools;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class Form_OLAP : Form_BaseDatabaseDemo
    {
        private IContainer components = null;

        public Form_OLAP()
        {
            this.InitializeComponent();
            // Each button's enabled state is set to true, so these requests are offered whether or
            // not a session is open.
            this.AddButton("Get all data of OLAP cube", i => i.Enabled = true, this.button_GetGeneral_Click);
            this.AddButton("Get OLAP cube data up to a particular date", i => i.Enabled = true, this.button_Settings1_Click);
            this.AddButton("Get OLAP cube data for a particular period and with particular scale", i => i.Enabled = true, this.button_Settings2_Click);
        }

        private void button_GetGeneral_Click()
        {
            string url = "api/databases/{0}/analytics/olapcubes/Facts_TaskWorkTurnoverRegistry?fields=remain:sum(remain);estimate:sum(estimate);owner:task.owner.title;state:state.title";
            RequestBuilder.Create(url, this.DatabaseInfo.Id).Send(this);
        }

        private void button_Settings1_Click()
        {
            string cubeUrl = "api/databases/{0}/analytics/olapcubes/Facts_TaskWorkTurnoverRegistry?fields=remain:sum(remain);estimate:sum(estimate);owner:task.owner.title;state:state.title";
            DateTime upToDate = DateTime.Now.Date;
            // Only the appended suffix goes through string.Format, so the {0} in cubeUrl survives
            // for RequestBuilder. The u specifier writes yyyy-MM-dd HH:mm:ssZ without converting
            // to UTC, so local midnight gives a 00:00:00Z time part.
            string url = cubeUrl + string.Format("&settings=nm;ChangingDate;{0:u}", upToDate);
            RequestBuilder.Create(url, this.DatabaseInfo.Id).Send(this);
        }

        private void button_Settings2_Click()
        {
            string cubeUrl = "api/databases/{0}/analytics/olapcubes/Facts_TaskWorkTurnoverRegistry?fields=remain:sum(remain);estimate:sum(estimate);owner:task.owner.title;state:state.title";
            // With today taken at local midnight, the period starts 30 days back and ends 10 days
            // back, a 20-day window.
            DateTime periodStart = DateTime.Now.Date.AddDays(-30);
            DateTime periodEnd = DateTime.Now.Date.AddDays(-10);
            // string.Format writes the enum by name, so the suffix reads dm;ChangingDate;Week
            // followed by the two bounds in u format.
            string url = cubeUrl + string.Format("&settings=dm;ChangingDate;{0};{1:u};{2:u}", HystoryModeScaleKind.Week, periodStart, periodEnd);
            RequestBuilder.Create(url, this.DatabaseInfo.Id).Send(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "Form_OLAP";
        }
    }
}
