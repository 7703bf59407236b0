using System.Collections.Generic;

namespace GraphTest
{
    /// <summary>
    /// Layout sizes in pixels, recomputed by MainForm.Recall from the form size and the percents
    /// in AppSettings, and the view shown (CurrentDetails 0 states, 1 specialists).
    /// </summary>
    public struct CurrentPercents
    {
        public float CaptionHeigth;
        public float FirstRowHeigth;
        public float TopModuleHeigth;
        public float RowsHeigth;
        public float SpecFirstColumnWidth;
        public float SpecSecondColumnWidth;
        public float SpecOtherColumnsWidth;
        public float StatFirstColumnWidth;
        public float StatSecondColumnWidth;
        public float StatThirdColumnWidth;
        public float StatFirstSecondThirdColumnWidth;
        public float StatOtherColumnsWidth;
        public int WorkerToStatesCount;
        public int CurrentDetails;
    }

    /// <summary>
    /// One schedule row. A struct, because LoadXML and LoadXML2 fill one variable and Add a copy
    /// of it on every pass.
    /// </summary>
    public struct Workers
    {
        public string Name;
        public string Worker;
        public string Place;
        public string Division;
        public string Profile;
        public int Position;
        public SortedList<string, WorkersDate> Date;
    }

    /// <summary>
    /// One day of a row: "HH:MM-HH:MM" or empty on a day off, and the free-ticket count.
    /// </summary>
    public struct WorkersDate
    {
        public string WorkTime;
        public string FreeTickets;
    }

    /// <summary>
    /// A district with its rows keyed "0" to "Count-1".
    /// </summary>
    public struct States
    {
        public string StateName;
        public SortedList<string, Workers> StateWorker;
    }
}
