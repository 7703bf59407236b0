using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GraphTest;
using RaldaVia.Communication;
using DataObject = RaldaVia.Communication.DataObject;
using Xunit;

namespace InfoPanel.Tests
{
    public class PanelTests
    {
        [Fact]
        public void ClientSendsRequestAndGetsServersAnswer()
        {
            // Panel.Host returns only after the server prints its "Listening" line, so the call
            // below does not race the server's start-up.
            using (Panel.Host())
            {
                DataObject obj = DataObject.GetNewInstance("GetSpecsSchedule");
                obj.SetDateTime("DateBegin", DateTime.Today);
                obj.SetInt("Count", 3);
                // Only DivCode filters here; the server treats a code missing from the request as
                // matching every post.
                obj.SetString("DivCode", "2");
                MsgResponse response;
                // The client takes its endpoint from the test config entry named "MsgService".
                using (var client = new MsgServiceClient("MsgService"))
                    response = client.Operation(new MsgRequest { Name = "InfoPanel", XML = obj.Xml });

                Assert.Equal("SpecsSchedule", response.ResultName);
                DataObjectList posts = DataObject.Deserialize(response.XML).GetList("Posts");
                // The expected count applies the same DivCode filter to schedule.xml, so it stays
                // right if the file changes.
                Assert.Equal(Panel.Data().GetList("Specs").Count(p => p.GetString("DivCode") == "2"), posts.Count);
                // A Count of 3 gives every post the indexes 0, 1 and 2, read back as text.
                Assert.All(posts, p => Assert.Equal(new[] { "0", "1", "2" }, p.GetList("Dates").Select(d => d.GetString("Index"))));
            }
        }

        [Fact]
        public void StartLoadsBothSchedules()
        {
            using (Panel.Host())
            using (MainForm form = Panel.Show())
            {
                DataObject data = Panel.Data();
                var worker = form.Get<SortedList<string, Workers>>("worker");
                var states = form.Get<SortedList<string, States>>("StatesList");
                // offline is false only if the start-up requests reached the server.
                Assert.False(form.Get<bool>("offline"));
                // The relative path resolves in the output folder because Panel.Show made it the
                // current directory.
                Assert.Equal(File.ReadAllText("version.txt"), form.Get<string>("version"));

                // Rows are keyed "0", "1" and so on in the server's order.
                Assert.Equal(data.GetList("Specs").Count, worker.Count);
                for (int j = 0; j < worker.Count; j++)
                {
                    DataObject post = data.GetList("Specs")[j];
                    Assert.Equal(post.GetString("Name"), worker[j.ToString()].Name);
                    // A specialist's Profile lands in the row's Division field, not in its Profile
                    // field.
                    Assert.Equal(post.GetString("Profile"), worker[j.ToString()].Division);
                    AssertDays(post, worker[j.ToString()]);
                }

                Assert.Equal(data.GetList("States").Count, states.Count);
                for (int s = 0; s < states.Count; s++)
                {
                    DataObject state = data.GetList("States")[s];
                    Assert.Equal(state.GetString("Name"), states[s.ToString()].StateName);
                    // For districts, each post's Sister value becomes the row's Worker, in post
                    // order.
                    Assert.Equal(state.GetList("Posts").Select(p => p.GetString("Sister")), states[s.ToString()].StateWorker.Values.Select(w => w.Worker));
                    for (int j = 0; j < state.GetList("Posts").Count; j++)
                        AssertDays(state.GetList("Posts")[j], states[s.ToString()].StateWorker[j.ToString()]);
                }
            }
        }

        private static void AssertDays(DataObject post, Workers row)
        {
            for (int i = 0; i < 7; i++)
            {
                // Days are keyed "0" to "6" from today. A weekday missing from the post's Week
                // means empty WorkTime, the same rule the server applies, so the panel is compared
                // straight with the timetable.
                DataObject day = post.GetDataObject("Week").GetDataObject(DateTime.Today.AddDays(i).DayOfWeek.ToString(), true);
                Assert.Equal(day == null ? string.Empty : day.GetString("WorkTime"), row.Date[i.ToString()].WorkTime);
            }
        }

        [Fact]
        public void GridsShowRowsHoursAndTicketBoxes()
        {
            using (Panel.Host())
            using (MainForm form = Panel.Show())
            {
                var my = form.Get<CurrentPercents>("My");
                var worker = form.Get<SortedList<string, Workers>>("worker");
                var states = form.Get<SortedList<string, States>>("StatesList");
                // FromHbitmap copies the form's GDI bitmap into a Bitmap that the test can read
                // pixels from and then dispose.
                using (Bitmap specs = Image.FromHbitmap(form.Get<IntPtr>("hBmp")))
                    AssertCells(specs, Enumerable.Range(0, worker.Count).Select(j => worker[j.ToString()]).ToList(), my.SpecSecondColumnWidth, my.SpecOtherColumnsWidth, my.RowsHeigth);
                using (Bitmap grid1 = Image.FromHbitmap(form.Get<IntPtr>("hBmp1")))
                {
                    // The districts' rows are checked as one run of rows in state order, one below
                    // the other.
                    AssertCells(grid1, Enumerable.Range(0, states.Count).SelectMany(s => states[s.ToString()].StateWorker.Values).ToList(), my.StatFirstSecondThirdColumnWidth, my.StatOtherColumnsWidth, my.RowsHeigth);
                    // The merged state-name cell of the second state spans its rows.
                    int top = (int)(states["0"].StateWorker.Count * my.RowsHeigth);
                    int height = (int)(states["1"].StateWorker.Count * my.RowsHeigth);
                    // The samples sit 2 pixels right of the first column. For example, with 3 rows
                    // of 40 pixels in the first state and 4 in the second, top is 120 and height
                    // is 160, so the samples fall at y 123 and y 274.
                    Assert.Equal(AppSettings.Default.CaptionBgColor.ToArgb(), grid1.GetPixel((int)my.StatFirstColumnWidth + 2, top + 3).ToArgb());
                    Assert.Equal(AppSettings.Default.CaptionBgColor.ToArgb(), grid1.GetPixel((int)my.StatFirstColumnWidth + 2, top + height - 6).ToArgb());
                }
            }
        }

        /// <summary>
        /// Each row shows its name in the first column; each working day its hours and a ticket
        /// box coloured by the count; a day off stays blank.
        /// </summary>
        private static void AssertCells(Bitmap bmp, IList<Workers> rows, float x0, float width, float rowHeight)
        {
            for (int j = 0; j < rows.Count; j++)
            {
                // The name strip starts 2 pixels in and an eighth of a row down, and is a third of
                // x0 wide and a fifth of a row high.
                Assert.True(Ink(bmp, 2, (int)(j * rowHeight + rowHeight / 8), (int)x0 / 3, (int)(rowHeight / 5)), "name of row " + j);
                for (int i = 0; i < 7; i++)
                {
                    WorkersDate day = rows[j].Date[i.ToString()];
                    // For example, with x0 200, width 100 and rowHeight 40, day 0 of row 1 samples
                    // the box at x = (int)(200 + 4.17) + 2 = 206 and y = (int)(40 + 22.2) + 2 =
                    // 64.
                    int x = (int)(x0 + i * width + width / 24) + 2;
                    int y = (int)(j * rowHeight + rowHeight / 1.8) + 2;
                    int box = bmp.GetPixel(x, y).ToArgb();
                    // A strip a sixth of a row down, 80% of the column wide and a quarter of a row
                    // high must carry ink exactly when WorkTime is not empty.
                    Assert.Equal(day.WorkTime.Length > 0, Ink(bmp, x, (int)(j * rowHeight + rowHeight / 6), (int)(width * 0.8), (int)(rowHeight / 4)));
                    if (day.WorkTime.Length == 0)
                        Assert.DoesNotContain(box, new[] { AppSettings.Default.TicketBoxNoTicketsColor.ToArgb(), AppSettings.Default.TicketBoxWithTicketsColor.ToArgb() });
                    else
                        Assert.Equal((day.FreeTickets == "0" ? AppSettings.Default.TicketBoxNoTicketsColor : AppSettings.Default.TicketBoxWithTicketsColor).ToArgb(), box);
                }
            }
        }

        /// <summary>Whether anything, such as text, is drawn on the area's background.</summary>
        private static bool Ink(Bitmap bmp, int x, int y, int w, int h)
        {
            // Every pixel is compared with the area's top-left one, so that pixel must be
            // background; a single differing pixel counts as ink.
            for (int i = x; i < x + w; i++)
                for (int k = y; k < y + h; k++)
                    if (bmp.GetPixel(i, k) != bmp.GetPixel(x, y))
                        return true;
            return false;
        }

        [Fact]
        public void TimerScrollsHoldsSwitchesViewsAndReloads()
        {
            int wait = AppSettings.Default.ScrollWaitInterval;
            // The wait is cut to 2 and restored in finally without Save, so the user's saved file
            // keeps its value.
            AppSettings.Default.ScrollWaitInterval = 2;
            try
            {
                using (Panel.Host())
                using (MainForm form = Panel.Show())
                {
                    var specsDays = form.Get<SortedList<string, Workers>>("worker")["0"].Date;
                    var statesDays = form.Get<SortedList<string, States>>("StatesList")["0"].StateWorker["0"].Date;
                    var views = new List<int> { 0 };
                    float statesScrolled = 0, specsScrolled = 0;
                    int held = 0;
                    // Ticks continue until the view has changed twice (0, 1, 0), or for at most
                    // 3000 ticks.
                    for (int t = 0; t < 3000 && views.Count < 3; t++)
                    {
                        float before = form.Get<float>("DY");
                        // Timer1_Tick is invoked directly; the form's own timer is stopped, so
                        // only these calls move the panel.
                        form.Tick("Timer1_Tick");
                        var my = form.Get<CurrentPercents>("My");
                        // On a view change the new view is recorded; otherwise the furthest scroll
                        // is tracked per view, using DY plus tmpDY for districts and DY alone for
                        // specialists.
                        if (my.CurrentDetails != views.Last())
                            views.Add(my.CurrentDetails);
                        else if (my.CurrentDetails == 0)
                            statesScrolled = Math.Max(statesScrolled, form.Get<float>("DY") + form.Get<float>("tmpDY"));
                        else
                            specsScrolled = Math.Max(specsScrolled, form.Get<float>("DY"));
                        // A tick that leaves DY unchanged while sch is above 0 counts as a hold.
                        if (form.Get<float>("DY") == before && form.Get<int>("sch") > 0)
                            held++;
                    }

                    Assert.Equal(new[] { 0, 1, 0 }, views);
                    // Each view must scroll more than one row height before it switches.
                    Assert.True(statesScrolled > form.Get<CurrentPercents>("My").RowsHeigth);
                    Assert.True(specsScrolled > form.Get<CurrentPercents>("My").RowsHeigth);
                    Assert.True(held > 0);
                    // New Date lists show that the schedules were loaded again during the run, not
                    // only redrawn.
                    Assert.NotSame(specsDays, form.Get<SortedList<string, Workers>>("worker")["0"].Date);
                    Assert.NotSame(statesDays, form.Get<SortedList<string, States>>("StatesList")["0"].StateWorker["0"].Date);
                }
            }
            finally
            {
                AppSettings.Default.ScrollWaitInterval = wait;
            }
        }

        [Fact]
        public void OfflineLogsAndRetriesUntilServerAnswers()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The log is deleted first, so the Exception text found below comes from this start.
            File.Delete("InfoPanel.log");
            // No server runs yet, so the start-up request fails.
            using (MainForm form = Panel.Show())
            {
                Assert.True(form.Get<bool>("offline"));
                Assert.True(form.Get<System.Windows.Forms.Timer>("offlinetimer").Enabled);
                Assert.Contains("Exception", File.ReadAllText("InfoPanel.log"));
                Assert.Empty(form.Get<SortedList<string, Workers>>("worker"));

                // A retry while the server is still away keeps the panel offline and retrying.
                form.Tick("OfflineTimer_Tick");
                Assert.True(form.Get<bool>("offline"));
                Assert.True(form.Get<System.Windows.Forms.Timer>("offlinetimer").Enabled);

                using (Panel.Host())
                {
                    // With the server up, one retry loads both schedules, clears offline and stops
                    // the retry timer.
                    form.Tick("OfflineTimer_Tick");

                    Assert.False(form.Get<bool>("offline"));
                    Assert.False(form.Get<System.Windows.Forms.Timer>("offlinetimer").Enabled);
                    Assert.Equal(Panel.Data().GetList("Specs").Count, form.Get<SortedList<string, Workers>>("worker").Count);
                    Assert.Equal(Panel.Data().GetList("States").Count, form.Get<SortedList<string, States>>("StatesList").Count);
                }
            }
        }

        [Fact]
        public void SettingsDialogSavesChangeAndPanelFollows()
        {
            int rowCount = AppSettings.Default.RowCount;
            try
            {
                using (Panel.Host())
                using (MainForm form = Panel.Show())
                {
                    // The timer is started first so that the check below shows the dialog stopped
                    // it.
                    form.StartTimer();
                    form.Call("Form1_KeyPress", form, new KeyPressEventArgs('s'));
                    Settings dialog = Application.OpenForms.OfType<Settings>().Single();
                    Assert.False(form.Get<System.Windows.Forms.Timer>("timer1").Enabled);

                    AppSettings.Default.RowCount = rowCount - 2;
                    // The grid's event is raised by calling its handler with null arguments, which
                    // it does not read; the handler saves the setting and redraws the panel.
                    dialog.Call("PropertyGrid_PropertyValueChanged", null, null);

                    var my = form.Get<CurrentPercents>("My");
                    Assert.Equal((form.Height - my.TopModuleHeigth) / rowCount, my.RowsHeigth);
                    // Reload rereads the saved file, so the new count here proves that Save ran.
                    AppSettings.Default.Reload();
                    Assert.Equal(rowCount - 2, AppSettings.Default.RowCount);

                    // Closing the dialog restarts the timer through its FormClosed handler.
                    dialog.Close();
                    Assert.True(form.Get<System.Windows.Forms.Timer>("timer1").Enabled);
                }
            }
            finally
            {
                // The original count is saved again because the dialog already wrote the changed
                // one to the user's file.
                AppSettings.Default.RowCount = rowCount;
                AppSettings.Default.Save();
            }
        }
    }
}
