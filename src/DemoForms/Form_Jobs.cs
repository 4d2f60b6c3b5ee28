/*
 * Runs a server job that duplicates twenty freshly created tasks and follows it until it closes.
 * The start request returns a JobStateResult, and the loop then polls the job by id every half
 * second. Any question the job raises is answered through a message box, and progress or status is
 * printed along the way. An exception reported by the job ends the loop early.
 */
using System;
using System.Linq;
using System.Threading;
using ApiSamples.Data.Jobs;
using ApiSamples.Forms;
using ApiSamples.Tools;

namespace ApiSamples.DemoForms
{
    public class Form_Jobs : Form_BaseDatabaseDemo
    {
        private System.ComponentModel.IContainer components = null;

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
            this.Text = "Form_Jobs";
        }

        public Form_Jobs()
        {
            InitializeComponent();

            AddButton("Duplicate tasks",
                i => i.Enabled = true, button_DuplicateTasks_Click);
        }
        
        private void button_DuplicateTasks_Click()
        {
            // Прежде чем запускать задание, подготовьте в зависимости от задания все необходимые его параметры
            var content = new {values = new {dueDate = "@d5d", startDate = DateTime.Now.Date.AddDays(10)}};
            // Twenty tasks named My task 1 to My task 20 are created with the same values, and
            // Item1 of each result is collected into the id list sent to the job.
            var ids = Enumerable.Range(1, 20).Select(i => CreateEntityByName("task", "name", "My task " + i, content).Item1).ToArray();

            // Стартуем задание с параметрами
            var jobState = RequestBuilder.Create(WebMethod.POST, "api/databases/{0}/jobs/duplicateentities", DatabaseInfo.Id)
                .SetContent(new
                {
                    properties = new[] {"name", "estimate"},
                    entityType = "task",
                    entityMemberIds = ids,
                    nameTemplate = "Duplicated task",
                })
                .Send(this)
                .GetAs<JobStateResult>();
            
            // Обрабатываем состояние выполнения задания (повторяем запросы пока работа не завершится)
            var displayAction = true;
            // If the start response already reports Closed, no polling happens.
            while (jobState.Status != JobStatus.Closed)
            {
                Thread.Sleep(500);

                // Only the first poll is sent with the form; later polls pass null in its place,
                // and ResponseReader.Log writes nothing when it has no form.
                jobState = RequestBuilder.Create("api/databases/{0}/jobs/{1}", DatabaseInfo.Id, jobState.JobId)
                    .Send(displayAction ? this : null)
                    .GetAs<JobStateResult>();

                if (jobState.Request != null) // Задание приостановлено - для продолжения выполнения нужно выбрать один из вариантов для прошедшего request
                {
                    var r = jobState.Request.Value;
                    HtmlBuilder.AddDiv(String.Format("<b>JobRequest:</b> {0} ('{1}'; OK:{2}; Cancel:{3}; {4})", r.Message, String.Join("', '", r.Buttons), r.DefaulButtonIndex, r.CancelButtonIndex, r.Icon));
                    
                    // The chosen answer goes back with PUT, and the state it returns is what the
                    // loop condition checks before the next poll; continue skips the progress
                    // output for this round.
                    var answer = MessageBoxEx.ShowMessage(r.Message, r.Buttons, r.DefaulButtonIndex, r.CancelButtonIndex, r.Icon);

                    jobState = RequestBuilder.Create(WebMethod.PUT, "api/databases/{0}/jobs/{1}", DatabaseInfo.Id, jobState.JobId)
                        .SetContent(new { answer = answer })
                        .Send(this)
                        .GetAs<JobStateResult>();

                    continue;
                }

                if (jobState.Exception != null) // Исключение во время выполнения задания
                {
                    HtmlBuilder.AddDiv(String.Format("Job Exception - {0}: {1}", jobState.Exception.GetType().Name, jobState.Exception.Message));
                    break;
                }

                // Percent is on a 0 to 100 scale, so it is divided by 100 for the P format: 45
                // becomes 0.45 and prints as 45 percent in the culture's format, while a null
                // percent prints empty.
                if (jobState.Progress != null)
                    HtmlBuilder.AddDiv(String.Format("Progress: {0}: {1:P}", jobState.Progress.Value.Message, jobState.Progress.Value.Percent/100));
                else
                    HtmlBuilder.AddDiv(String.Format("Status: {0}", jobState.Status));

                displayAction = false;
            }
        }
    }
}
