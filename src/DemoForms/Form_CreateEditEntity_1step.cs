/*
 * Walks one task through its life cycle against the selected database. It is created with
 * properties in one POST, read along with its history, edited, given and then cleared of an
 * assignment, and given an estimate, reminders and a recurrence by PUTs. The ObjectId returned on
 * creation is kept in taskId, and its Url is the base for every later request, including the
 * assignments and history sub-paths. Button enablement is derived from taskId and assignmentId, so
 * creation must come first and only one assignment is tracked at a time.
 */
using System;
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
using ApiSamples.Data.Recurrency;

namespace ApiSamples.DemoForms
{
    public class Form_CreateEditEntity_1step : Form_BaseDatabaseDemo
    {
        /// <summary>
        /// Null until the create request succeeds, and null again after deletion; every other
        /// button depends on it.
        /// </summary>
        private ObjectId taskId;
        /// <summary>
        /// Id of the single tracked assignment; null when none has been added or after it is
        /// deleted.
        /// </summary>
        private ObjectId assignmentId;
        private System.ComponentModel.IContainer components = null;

        public Form_CreateEditEntity_1step()
        {
            InitializeComponent();

            // Each predicate recomputes Enabled from the current ids, so Create is offered only
            // while no task exists and the two assignment buttons alternate.
            AddButton("Create a new task", (i) => i.Enabled = (taskId == null), button_CreateEntity_Click);
            AddButton("Get the details of the task", (i) => i.Enabled = (taskId != null), button_GetEntityData_Click);
            AddButton("Get all hystory logs of the task", (i) => i.Enabled = (taskId != null), button_GetEntityHistory_Click);
            AddButton("Edit multiple properties of the task", (i) => i.Enabled = (taskId != null), button_EditGeneral_Click);
            AddButton("Add task assignment", (i) => i.Enabled = (taskId != null) && (assignmentId == null), button_AddAssignment_Click);
            AddButton("Delete task assignment", (i) => i.Enabled = (taskId != null) && (assignmentId != null), button_DeleteAssignment_Click);
            AddButton("Set task estimate", (i) => i.Enabled = (taskId != null), button_SetDuration_Click);
            AddButton("Set task reminders", (i) => i.Enabled = (taskId != null), button_SetReminder_Click);
            AddButton("Set task recurrency", (i) => i.Enabled = (taskId != null), button_SetRecurrency_Click);
            AddButton("Delete the task", (i) => i.Enabled = (taskId != null), button_DeleteTask_Click);
        }

        /// <summary>
        /// The POST that creates the task also sends its name and a due date at local midnight ten
        /// days after today. The response is read as an ObjectId and kept as taskId.
        /// </summary>
        void button_CreateEntity_Click()
        {
            // It is possible to create task and set some properties in a single step.
            this.taskId = RequestBuilder
                .Create(WebMethod.POST, "api/databases/{0}/entities/task", DatabaseInfo.Id)
                .SetContent(new { Properties = new { Name = "This task is created via API", Duedate = DateTimeOffset.Now.Date.AddDays(10) } })
                .Send(this)
                .GetAs<ObjectId>();
        }

        /// <summary>
        /// Sends two GETs, each preceded by a heading. The task itself is read into a typed Entity
        /// envelope with free-form JObject properties, and the assignments sub-resource is read as
        /// raw JSON.
        /// </summary>
        void button_GetEntityData_Click()
        {
            HtmlBuilder.AddH("Get task data:", 4);
            var task = RequestBuilder
                .Create(taskId.Url)
                .Send(this)
                .GetAs<Entity<JObject>>();

            HtmlBuilder.AddH("Get task assignments data", 4, "mtop20");
            var assignmentData = RequestBuilder
                .Create(taskId.Url+ "/assignments")
                .Send(this)
                .GetAsJson();
        }
        /// <summary>
        /// GETs the history sub-path of the task; the response goes through Send only and is not
        /// parsed further.
        /// </summary>
        void button_GetEntityHistory_Click()
        {
            var history = RequestBuilder
                .Create(taskId.Url + "/history")
                .Send(this);
        }

        /// <summary>
        /// A single PUT changes both the name and the task state; the state is passed as a full
        /// dotted string value.
        /// </summary>
        void button_EditGeneral_Click()
        {
            RequestBuilder
                .Create(WebMethod.PUT, taskId.Url)
                .SetContent(new { Properties = new { Name = "This task is created via API (new name)", TaskState = "Allalio.Tm.Shared.TmTaskStates.InProgress" } })
                .Send(this);
        }

        /// <summary>
        /// Creates a new user on every click and posts an assignment owned by that user's id. The
        /// returned ObjectId becomes assignmentId, which disables this button.
        /// </summary>
        void button_AddAssignment_Click()
        {
            var userId = CreateUser(1).Item1;
            this.assignmentId = RequestBuilder
                .Create(WebMethod.POST, taskId.Url + "/assignments")
                .SetContent(new { Properties = new { Owner = userId } })
                .Send(this)
                .GetAs<ObjectId>();
        }

        void button_DeleteAssignment_Click()
        {
            RequestBuilder
                .Create(WebMethod.DELETE, assignmentId.Url)
                .Send(this);
            // If the DELETE throws, this line is not reached and assignmentId stays set, so Delete
            // stays enabled.
            this.assignmentId = null;
        }

        /// <summary>
        /// Shows both accepted estimate forms, a duration string and a value-kind object. Estimate
        /// is read back after each PUT so the two stored results can be compared.
        /// </summary>
        void button_SetDuration_Click()
        {
            HtmlBuilder.AddH("Set estimate as string '@D12h' - 12 hours", 2);
            RequestBuilder
                .Create(WebMethod.PUT, taskId.Url)
                .SetContent(new { Properties = new { Estimate = "@D12h" } })
                .Send(this);
            HtmlBuilder.AddSpoiler("Task estimate value (GET '.../entities/task/<id>'):", ObjectItemValues(taskId.Url, "Estimate").ToString(), true, "mleft40 mtop20");

            HtmlBuilder.AddH("Set estimate as object { 'Value': 3, 'Kind': 'd' } - 3 days", 2);
            RequestBuilder
                .Create(WebMethod.PUT, taskId.Url)
                .SetContent(new { Properties = new { Estimate = new {Value=3, Kind="d"} } })
                .Send(this);
            HtmlBuilder.AddSpoiler("Task estimate value (GET '.../entities/task/<id>'):", ObjectItemValues(taskId.Url, "Estimate").ToString(), true, "mleft40 mtop20");
        }
        void button_SetReminder_Click()
        {
            // A new user is created on every click and named as the recipient of both reminders.
            Guid userId = CreateUser(1).Item1;
            // Both reminders go in one PUT. AtTime fires at a fixed moment ten days ahead, and
            // BeforeEnd is set one day before, using the same @D duration format as the estimate.
            RequestBuilder
                .Create(WebMethod.PUT, taskId.Url)
                .SetContent(new
                {
                    Properties = new
                    {
                        AtTime = new { At = DateTimeOffset.Now.AddDays(10), Users = new Guid[] {userId}, Text = "'reminder at' set via API" },
                        BeforeEnd = new { Len = "@D1d", Users = new Guid[] { userId }, Type = "before", Text = "'reminder before due date' set via API" }
                    }
                })
                .Send(this);
        }

        /// <summary>
        /// Builds a weekly definition on work days, passing a fresh Guid, with Start five days from
        /// now.
        /// </summary>
        void button_SetRecurrency_Click()
        {
            //see class RecurrenceXXX for xxx in DRecurrenceType
            RecurrenceWeekly recur = new RecurrenceWeekly(Guid.NewGuid(), RC.OccurrenceCount, 1, WD.WorkDays, 40)
                {
                    Start = DateTime.Now.AddDays(5)
                };

            // The recurrence object is serialized as Definition, and EntityTemplate alongside it
            // names the Owner and Estimate fields.
            RequestBuilder
                .Create(WebMethod.PUT, taskId.Url)
                .SetContent(new
                {
                    Properties = new
                    {
                        Definition = recur,
                        EntityTemplate = new { Fields = new string[] { "Owner", "Estimate" } }
                    }
                })
                .Send(this);
        }

        void button_DeleteTask_Click()
        {
            RequestBuilder
                .Create(WebMethod.DELETE, taskId.Url)
                .Send(this);
            // Cleared only after the DELETE returns; the task's assignment went with it.
            this.taskId = null;
            this.assignmentId = null;
        }

        /// <summary>
        /// Releases the designer container, if there is one, before the base form disposes its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only scaling and the form name; splitContainer1 layout is suspended around the
        /// changes and resumed in reverse order.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Form_CreateEditEntity_1step";

            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
