// Stand-in for the clinic's schedule server: computes each answer from the request and the
// weekly timetables in schedule.xml.
using System;
using System.IO;
using RaldaVia.Communication;

namespace MsgService
{
    public class ScheduleService : IMsgService
    {
        public MsgResponse Operation(MsgRequest XmlStream)
        {
            DataObject request = DataObject.Deserialize(XmlStream.XML);
            DataObject data = DataObject.Deserialize(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schedule.xml")));
            DataObject answer;
            if (request.Name == "GetSpecsSchedule")
            {
                answer = DataObject.GetNewInstance("SpecsSchedule");
                AddPosts(request, data.GetList("Specs"), answer.SetList("Posts"), "Name", "Worker", "Place", "Profile");
            }
            else if (request.Name == "GetStatesSchedule")
            {
                answer = DataObject.GetNewInstance("StatesSchedule");
                DataObjectList states = answer.SetList("States");
                foreach (DataObject state in data.GetList("States"))
                {
                    DataObject item = states.Add("State");
                    item.SetString("Name", state.GetString("Name"));
                    if (AddPosts(request, state.GetList("Posts"), item.SetList("Posts"), "Worker", "Sister", "Place", "Division", "Profile") == 0)
                        states.RemoveAt(states.Count - 1);
                }
            }
            else
            {
                throw new System.ServiceModel.FaultException("Unknown request " + request.Name);
            }

            return new MsgResponse { ResultName = answer.Name, XML = answer.Xml };
        }

        /// <summary>
        /// Copies the posts that carry the request's codes, each with Count days from DateBegin
        /// taken from its weekly timetable; returns how many were copied.
        /// </summary>
        private static int AddPosts(DataObject request, DataObjectList posts, DataObjectList target, params string[] attrs)
        {
            DateTime begin = request.GetDateTime("DateBegin");
            int days = request.GetInt("Count");
            int count = 0;
            foreach (DataObject post in posts)
            {
                if (!Matches(request, post, "LpuCode") || !Matches(request, post, "BranchCode") || !Matches(request, post, "DivCode"))
                    continue;

                DataObject item = target.Add("Post");
                foreach (string attr in attrs)
                    item.SetString(attr, post.GetString(attr));

                DataObjectList dates = item.SetList("Dates");
                for (int i = 0; i < days; i++)
                {
                    DataObject day = post.GetDataObject("Week").GetDataObject(begin.AddDays(i).DayOfWeek.ToString(), true);
                    DataObject date = dates.Add("Date");
                    date.SetInt("Index", i);
                    date.SetString("WorkTime", day == null ? string.Empty : day.GetString("WorkTime"));
                    date.SetString("FreeTickets", day == null ? "0" : day.GetString("FreeTickets"));
                }

                count++;
            }

            return count;
        }

        private static bool Matches(DataObject request, DataObject post, string code)
        {
            return !request.Contains(code) || request.GetString(code) == post.GetString(code, true);
        }
    }
}
