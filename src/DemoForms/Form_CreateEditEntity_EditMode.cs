/*
 * Demonstrates editing a task through a server-side edit session: create a task or begin editing
 * one, change its fields, assignments and schedule items, then save or cancel, comparing original
 * and edited data along the way. Two ObjectIds are kept: taskEditId points at the edit URL, and
 * taskOrigId at the plain task URL built from the same id. The flags editMode, saved and edited
 * record where the task stands. Each button's enabling lambda reads those flags, so every handler
 * must update them after its request to keep the buttons enabled in the right order.
 */
using System;
using ApiSamples.Data;
using ApiSamples.Forms;
using ApiSamples.Tools;

namespace ApiSamples.DemoForms
{
    public class Form_CreateEditEntity_EditMode : Form_BaseDatabaseDemo
    {
        private ObjectId taskEditId;
        private ObjectId taskOrigId;
        private bool editMode;
        private bool saved;
        private bool edited;
        /// <summary>
        /// Two demo users made once in DoLoad; Item1 is the user id sent in the assignment and
        /// schedule requests, so editing needs a successful load first.
        /// </summary>
        private Tuple<Guid, string>[] users;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "Form_CreateEditEntity_EditMode";
        }

        public Form_CreateEditEntity_EditMode()
        {
            InitializeComponent();

            // Creating is allowed again once there is no task or the current one has been saved.
            AddButton("Create a new task and leave it in edit mode",
                i => i.Enabled = taskEditId == null || saved, button_CreateEntity_Click);
            AddButton("Begin edit saved task",
                i => i.Enabled = taskEditId != null && !editMode, button_BeginEditEntity_Click);
            // Edits are applied once per edit session; edited blocks a second run until begin-edit
            // or create resets it.
            AddButton("Edit task properties and tables",
                i => i.Enabled = taskEditId != null && editMode && !edited, button_EditEntity_Click);
            AddButton("Get original task data",
                i => i.Enabled = taskEditId != null, button_GetEntityOriginal_Click);
            AddButton("Get edited task data",
                i => i.Enabled = taskEditId != null && editMode, button_GetEntityEditable_Click);
            AddButton("Save edited task",
                i => i.Enabled = taskEditId != null && editMode, button_SaveEntity_Click);
            AddButton("Cancel changes made in edited task",
                i => i.Enabled = taskEditId != null && editMode, button_CancelEntity_Click);
            AddButton("Delete task",
                i => i.Enabled = taskEditId != null, button_DeleteTask_Click);
        }

        protected override bool DoLoad()
        {
            var isLoad = base.DoLoad();

            // Users are created only after the base load succeeds and only on the first such load,
            // so later loads reuse the same two.
            if (isLoad && users == null)
            {
                users = new[]
                {
                    CreateUser(1),
                    CreateUser(2)
                };
            }

            return isLoad;
        }

        private void button_CreateEntity_Click()
        {
            // The edit endpoint answers with the id and URL of the editable task.
            taskEditId = RequestBuilder
                .Create(WebMethod.POST, "api/databases/{0}/entities/task/edit", DatabaseInfo.Id)
                .Send(this)
                .GetAs<ObjectId>();
            
            // The original task URL is built from that same id under entities/task, so deleting
            // and reading the original do not depend on the edit URL.
            taskOrigId = new ObjectId
            {
                Id = taskEditId.Id,
                Url = String.Format("api/databases/{0}/entities/task/{1}", DatabaseInfo.Id, taskEditId.Id)
            };

            // A fresh task starts in edit mode and unsaved, so Save and Cancel are enabled and
            // Create stays off until a save.
            editMode = true;
            saved = false;
            edited = false;
        }

        private void button_BeginEditEntity_Click()
        {
            // Posting to the edit URL reopens the saved task for editing; edited is reset so the
            // edit button works again.
            RequestBuilder.Create(WebMethod.POST, taskEditId.Url)
                .Send(this);

            editMode = true;
            edited = false;
        }

        private void button_EditEntity_Click()
        {
            HtmlBuilder.AddH("Edit name and due date", 2);
            // The body wraps the fields in a data object; the due date is set five days from now.
            RequestBuilder.Create(WebMethod.PUT, taskEditId.Url)
                .SetContent(new
                {
                    data = new
                    {
                        Name = "Name of the edited task",
                        DueDate = DateTime.Now.AddDays(5)
                    }
                })
                .Send(this);

            HtmlBuilder.AddH("Assign task to demo user 1", 2);
            // Each assignment call posts a single user id, so two calls are needed to assign both
            // demo users.
            RequestBuilder.Create(WebMethod.POST, taskEditId.Url + "/assignments")
                .SetContent(new
                {
                    data = new
                    {
                        UserIds = users[0].Item1
                    }
                })
                .Send(this);

            HtmlBuilder.AddH("Assign task to demo user 2", 2);
            RequestBuilder.Create(WebMethod.POST, taskEditId.Url + "/assignments")
                .SetContent(new
                {
                    data = new
                    {
                        UserIds = users[1].Item1
                    }
                })
                .Send(this);

            HtmlBuilder.AddH("Add task schedule item", 2);
            // Start is midnight five days ahead and finish is one second before midnight six days
            // ahead, so the item covers one whole day: from day D it runs from D+5 00:00:00 to D+5
            // 23:59:59.
            RequestBuilder.Create(WebMethod.POST, taskEditId.Url + "/ScheduleItems")
                .SetContent(new
                {
                    data = new
                    {
                        involved = new
                        {
                            userIds = new[] { users[0].Item1, users[1].Item1 }
                        },
                        start = DateTime.Now.AddDays(5).Date,
                        finish = DateTime.Now.AddDays(6).Date.AddSeconds(-1),
                        visible = true,
                        description = new
                        {
                           type = "@D1d",
                           userIds = new []{ users[0].Item1, users[1].Item1 },
                           style = "before",
                           comment = "'reminder before start' set via API"
                        }
                    }
                })
                .Send(this);

            // Marks the session as edited, which disables this button until a new edit session
            // starts.
            edited = true;
        }

        private void button_GetEntityOriginal_Click()
        {
            // Runs the same reads as the edited view but against the plain task URL, so the two
            // can be compared.
            GetTaskData(taskOrigId.Url);
        }

        private void button_GetEntityEditable_Click()
        {
            GetTaskData(taskEditId.Url);
        }
        
        private void GetTaskData(string taskUrl)
        {
            // Reads the task itself, then its assignments and schedule items under the same base
            // URL, with a heading printed before each of the two sub-requests.
            var entity = RequestBuilder
                .Create(taskUrl)
                .Send(this)
                .GetAs<Entity<Newtonsoft.Json.Linq.JObject>>();
            
            HtmlBuilder.AddH("Get task assignments data", 3, "mtop40 mleft40 u");
            var assignmentsJson = RequestBuilder
                .Create(taskUrl + "/assignments")
                .Send(this)
                .GetAsJson();

            HtmlBuilder.AddH("Get task schedule items data", 3, "mtop40 mleft40 u");
            var scheduleItemsJson = RequestBuilder
                .Create(taskUrl + "/scheduleitems")
                .Send(this)
                .GetAsJson();
        }

        private void button_SaveEntity_Click()
        {
            // Saving leaves edit mode and marks the task saved, which re-enables Create and Begin
            // edit.
            RequestBuilder.Create(WebMethod.POST, taskEditId.Url + "/save")
                .Send(this);

            editMode = false;
            saved = true;
        }

        private void button_CancelEntity_Click()
        {
            // Cancel ends the edit session. For a task that was never saved, the ids are cleared,
            // returning the form to its starting state; a saved task keeps its ids so it can be
            // edited or deleted again.
            RequestBuilder.Create(WebMethod.POST, taskEditId.Url + "/cancel")
                .Send(this);

            editMode = false;

            if (!saved)
            {
                taskEditId = null;
                taskOrigId = null;
                edited = false;
            }
        }
        
        private void button_DeleteTask_Click()
        {
            // Deletion targets the original URL; afterwards the ids and flags reset, so only
            // Create stays enabled.
            RequestBuilder.Create(WebMethod.DELETE, taskOrigId.Url)
                .Send(this);

            taskEditId = taskOrigId = null;
            editMode = false;
            saved = false;
        }
    }
}
