/*
 * Shows a full-screen schedule board that scrolls by itself and alternates between two layouts:
 * specialists, held in worker, and workers grouped by state, held in StatesList. LoadXML and
 * LoadXML2 fill the two lists from the message service. Recall turns the window size and settings
 * into row and column sizes. CreateGridContext makes two tall off-screen bitmaps, which
 * DrawMainGrid and DrawMainGrid1 paint once per load. DrawGrid paints the static frame into grafx,
 * and MoveGrid copies a RowCount-row window of the current table into it and presents the frame.
 * Timer1_Tick runs every 20 ms and drives the scroll, the pauses, the reloads and the layout
 * switch through DY, dDY, sch, gr, tmpDY and My.CurrentDetails. A failed load sets offline, and
 * offlinetimer then retries every 10 s.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using RaldaVia.Communication;
using DataObject = RaldaVia.Communication.DataObject;

namespace GraphTest
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Set once by the static constructor; int.TryParse leaves it 0 when the setting is not an
        /// integer.
        /// </summary>
        public static readonly int View2TV;

        /// <summary>
        /// Recall writes the row height and column edges into it. My.CurrentDetails picks the
        /// layout: 0 draws states and 1 draws specialists. Every draw method reads these values, so
        /// Recall must run after any size or data change and before drawing.
        /// </summary>
        private CurrentPercents My;

        /// <summary>
        /// Taken from BufferedGraphicsManager.Current in Form1_Load; it stays null until then,
        /// which Form1_Resize checks.
        /// </summary>
        private BufferedGraphicsContext context;

        /// <summary>
        /// Back buffer the size of the form. DrawGrid, DrawDays and MoveGrid draw into
        /// grafx.Graphics, and Render copies it to the window. Form1_Resize replaces it, so no
        /// reference to its Graphics may be kept across a resize.
        /// </summary>
        public BufferedGraphics grafx;

        /// <summary>
        /// GDI+ graphics handle for hBmp; CreateGridContext gets it with
        /// GdipGetImageGraphicsContext and deletes the previous one before making a new one.
        /// </summary>
        private IntPtr hDc;

        /// <summary>
        /// Drawing surface for the specialists bitmap; DrawMainGrid paints every row through it.
        /// </summary>
        private Graphics grid;

        /// <summary>
        /// Native GDI+ bitmap of the specialists table: one row per worker plus RowCount wrap rows.
        /// MoveGrid reads it through Image.FromHbitmap.
        /// </summary>
        private IntPtr hBmp = IntPtr.Zero;

        /// <summary>
        /// Graphics handle for hBmp1, made and released together with hDc.
        /// </summary>
        private IntPtr hDc1;

        /// <summary>
        /// Drawing surface for the states bitmap; DrawMainGrid1 paints through it.
        /// </summary>
        private Graphics grid1;

        /// <summary>
        /// Native bitmap of the states table, sized in CreateGridContext with room for the
        /// wrap-around groups.
        /// </summary>
        private IntPtr hBmp1 = IntPtr.Zero;

        /// <summary>
        /// Scroll offset in pixels into the current bitmap. Timer1_Tick adds dDY each tick and
        /// resets it to 0 at every layout switch.
        /// </summary>
        private float DY;

        /// <summary>
        /// Used only in the states layout. It holds the offset of pages already passed: each pause
        /// adds DY to it and zeroes DY, so MoveGrid gets DY + tmpDY.
        /// </summary>
        private float tmpDY;

        /// <summary>
        /// Pixels added to DY per tick. It is 0 while holding, 2 when a pause ends, and otherwise
        /// the cosine ease computed in Timer1_Tick.
        /// </summary>
        private float dDY;

        /// <summary>
        /// Used only in the states layout: it grows by RowCountScroll at each pause, and reaching
        /// StatesList.Count ends the pass.
        /// </summary>
        private int gr;

        /// <summary>
        /// Tick counter for holds and pauses. It is compared with multiples of ScrollWaitInterval
        /// and set back to 0 when a hold ends.
        /// </summary>
        private int sch;

        /// <summary>
        /// Set after a failed load. While true it hides the ticket boxes, adds the no-connection
        /// note in DrawGrid, makes Form1_Paint rebuild everything, and keeps offlinetimer running.
        /// </summary>
        private bool offline;

        /// <summary>
        /// Maps DayOfWeek.ToString() names to the labels DrawDays prints under each date.
        /// Form1_Load fills it; before that, DrawDays would throw KeyNotFoundException.
        /// </summary>
        private readonly SortedList<string, string> rusDays = new SortedList<string, string>();

        /// <summary>
        /// Specialist rows keyed "0", "1", ... in load order; drawing looks row j up by
        /// j.ToString(). SortedList orders these keys as text, so "10" sorts before "2", and access
        /// by position would not follow row order.
        /// </summary>
        private readonly SortedList<string, Workers> worker = new SortedList<string, Workers>();

        /// <summary>
        /// State groups keyed "0", "1", ... in load order; each group's StateWorker list is keyed
        /// the same way.
        /// </summary>
        private readonly SortedList<string, States> StatesList = new SortedList<string, States>();

        /// <summary>
        /// Text of version.txt, or null when the file is absent; DrawGrid prints it after "v. ".
        /// </summary>
        private string version;

        static MainForm()
        {
            int.TryParse(AppSettings.Default.View2TV, out View2TV);
        }

        /// <summary>
        /// The designer code creates both timers already enabled; Form1_Load stops offlinetimer
        /// again.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Derives every layout size from Width, Height and the percentage settings. Height / 100
        /// and (Width - 50) / 100 are integer divisions and truncate: Height 1080 gives 10, so
        /// CaptionHeigthPercent 8 makes CaptionHeigth 80. The Spec widths are right edges measured
        /// from the left. The Stat widths are separate column widths, which are added up into
        /// StatFirstSecondThirdColumnWidth.
        /// </summary>
        public void Recall()
        {
            // Narrows each day column more as the window gets wider: Width 1920 gives 0.005 * 1920
            // - 5 = 4.6 px, and Width 1000 gives 0.
            float DWAdd = 0.005f * Width - 5;
            // Caption height scales with the whole form height, while the first row scales with
            // the client height.
            My.CaptionHeigth = Height / 100 * AppSettings.Default.CaptionHeigthPercent;
            My.FirstRowHeigth = ClientSize.Height / 100 * AppSettings.Default.FirstRowHeigthPercent;
            if (AppSettings.Default.ShowFirstRow)
                My.TopModuleHeigth = My.FirstRowHeigth + My.CaptionHeigth;
            else
                My.TopModuleHeigth = My.CaptionHeigth;
            // Two rows beyond RowCount are reserved: one for the day header above the table and
            // one at the bottom. Example: Height 1080, TopModuleHeigth 80, RowCount 8 gives 1000 /
            // 10 = 100 px per row.
            My.RowsHeigth = (Height - My.TopModuleHeigth) / (AppSettings.Default.RowCount + 2);
            //Таблица специалистов
            My.SpecFirstColumnWidth = (Width - 50) / 100 * AppSettings.Default.SpecFirstColumnPercent;
            // This edge is cumulative. At Width 1920 the base is 1870 / 100 = 18, so percents 20
            // and 10 give edges 360 and 540; day columns start at 540.
            My.SpecSecondColumnWidth = (Width - 50) / 100 * AppSettings.Default.SpecSecondColumnPercent + My.SpecFirstColumnWidth;
            // The seven day columns share the rest: (1920 - 50 - 540) / 7 - 4.6 = 185.4 px each.
            My.SpecOtherColumnsWidth = ((Width - 50 - My.SpecSecondColumnWidth) / 7) - DWAdd;
            //Таблица статусов
            My.WorkerToStatesCount = 0;
            // Total rows of the states table. The loop needs keys "0" to Count - 1, which LoadXML2
            // creates.
            for (int i = 0; i < StatesList.Count; i++)
                My.WorkerToStatesCount += StatesList[i.ToString()].StateWorker.Count;
            My.StatFirstColumnWidth = (Width - 50) / 100 * AppSettings.Default.StatFirstColumnPercent;
            My.StatSecondColumnWidth = (Width - 50) / 100 * AppSettings.Default.StatSecondColumnPercent;
            My.StatThirdColumnWidth = (Width - 50) / 100 * AppSettings.Default.StatThirdColumnPercent;
            My.StatFirstSecondThirdColumnWidth = My.StatFirstColumnWidth + My.StatSecondColumnWidth + My.StatThirdColumnWidth;
            // Day columns start after the three leading columns, whose widths add up to
            // StatFirstSecondThirdColumnWidth.
            My.StatOtherColumnsWidth = ((Width - 50 - My.StatFirstSecondThirdColumnWidth) / 7) - DWAdd;
        }

        /// <summary>
        /// GDI+ flat API imports; CreateGridContext uses them to make the native bitmaps and
        /// graphics of the two off-screen tables. Each returns a GDI+ Status value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdiplus.dll")]
        private static extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, IntPtr scan0, out IntPtr bitmap);

        [System.Runtime.InteropServices.DllImport("gdiplus.dll")]
        private static extern int GdipGetImageGraphicsContext(IntPtr image, out IntPtr graphics);

        [System.Runtime.InteropServices.DllImport("gdiplus.dll")]
        private static extern int GdipDeleteGraphics(IntPtr graphics);

        [System.Runtime.InteropServices.DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);

        /// <summary>
        /// Makes the off-screen grids anew: grid draws into the bitmap hBmp (specialists) and grid1
        /// into hBmp1 (states), which MoveGrid copies from. Each holds all its rows plus the
        /// wrap-around tail that DrawMainGrid and DrawMainGrid1 draw after the last row.
        /// </summary>
        public void CreateGridContext()
        {
            // Runs first because both bitmap heights depend on RowsHeigth and WorkerToStatesCount.
            Recall();

            // Counts the rows DrawMainGrid1 adds after the last state when it wraps: the worker
            // counts of the first RowCount states, taken cyclically. With states of 2, 4 and 1
            // workers and RowCount 5 it adds states 0, 1, 2, 0, 1, giving 2 + 4 + 1 + 2 + 4 = 13.
            // The Count > 0 test keeps the modulo from dividing by zero.
            int tail = 0;
            for (int st = 0; st < AppSettings.Default.RowCount && StatesList.Count > 0; st++)
                tail += StatesList[(st % StatesList.Count).ToString()].StateWorker.Count;

            // Frees the previous set before making new ones. grid is null only before the first
            // call, and the two grids are always created together.
            if (grid != null)
            {
                grid.Dispose();
                grid1.Dispose();
                GdipDeleteGraphics(hDc);
                GdipDeleteGraphics(hDc1);
                GdipDisposeImage(hBmp);
                GdipDisposeImage(hBmp1);
            }

            // Stride 0 with a zero scan0 makes GDI+ allocate the pixels itself. Height example: 23
            // workers, RowCount 8 and RowsHeigth 100 give 31 * 100 + 1 = 3101 px, enough for
            // MoveGrid's deepest window.
            GdipCreateBitmapFromScan0(ClientSize.Width, (int)((worker.Count + AppSettings.Default.RowCount) * My.RowsHeigth) + 1, 0, (int)System.Drawing.Imaging.PixelFormat.Format32bppArgb, IntPtr.Zero, out hBmp);
            GdipGetImageGraphicsContext(hBmp, out hDc);
            grid = Graphics.FromHdc(hDc);

            // With 7 state rows, tail 13 and RowsHeigth 100 the height is (7 + 13) * 100 + 1 =
            // 2001 px. Math.Max keeps at least RowCount spare rows when tail is smaller.
            GdipCreateBitmapFromScan0(ClientSize.Width, (int)((My.WorkerToStatesCount + Math.Max(tail, AppSettings.Default.RowCount)) * My.RowsHeigth) + 1, 0, (int)System.Drawing.Imaging.PixelFormat.Format32bppArgb, IntPtr.Zero, out hBmp1);
            GdipGetImageGraphicsContext(hBmp1, out hDc1);
            grid1 = Graphics.FromHdc(hDc1);
        }

        /// <summary>
        /// Returns the short month label for MonthNumber 0 to 11; callers pass DateTime.Month - 1.
        /// Any other value throws IndexOutOfRangeException.
        /// </summary>
        public string GetMonthName(int MonthNumber)
        {
            string[] arrMonthName = { "янв", "фев", "мар", "апр", "мая", "июн", "июл", "авг", "сен", "окт", "ноя", "дек" };
            return arrMonthName[MonthNumber];
        }

        /// <summary>
        /// Draws the header row under the caption. It has seven date columns starting today, each
        /// showing the day number and month label above the weekday label from rusDays, plus the
        /// titles of the leading columns. My.CurrentDetails 0 uses the Stat column edges and any
        /// other value uses the Spec edges, matching the table MoveGrid shows.
        /// </summary>
        public void DrawDays(Graphics pic)
        {
            TextFormatFlags flags = TextFormatFlags.HorizontalCenter;

            int dwAdd;

            Font DWFont;

            Font DWFontSmall;

            if (My.CurrentDetails == 0)
            {
                //Фон дней нед.
                pic.FillRectangle(new SolidBrush(Color.White), new Rectangle((int)((My.StatFirstColumnWidth / 40) + (ClientSize.Width / 50)), (int)(My.CaptionHeigth + My.RowsHeigth / 10), (int)(ClientSize.Width / 1.05), (int)My.RowsHeigth));

                // Font sizes follow the row height: RowsHeigth 100 gives 33 px for the date line
                // and 35 px for the weekday line.
                DWFont = new Font(FontFamily.GenericSansSerif, (int)(My.RowsHeigth / 3), FontStyle.Bold, GraphicsUnit.Pixel);

                DWFontSmall = new Font(FontFamily.GenericSansSerif, (int)(My.RowsHeigth / 2.8), FontStyle.Bold, GraphicsUnit.Pixel);

                for (int i = 0; i < 7; i++)
                {
                    // Each date is offset into its column by a fraction of the column width. With
                    // StatFirstSecondThirdColumnWidth 540 and columns of 185.4 px, day index 2
                    // starts at 540 + 370.8 + 53 ≈ 963 px.
                    TextRenderer.DrawText(pic, (DateTime.Today.AddDays(i).Day + " ") + GetMonthName(DateTime.Today.AddDays(i).Month - 1), DWFont, new Rectangle((int)(My.StatFirstSecondThirdColumnWidth + (i * My.StatOtherColumnsWidth) + (My.StatOtherColumnsWidth / 3.5)), (int)(My.CaptionHeigth + (My.RowsHeigth / 10)), (int)My.StatOtherColumnsWidth, (int)My.RowsHeigth), AppSettings.Default.TableHeadColor, flags);
                    TextRenderer.DrawText(pic, rusDays[DateTime.Today.AddDays(i).DayOfWeek.ToString()], DWFontSmall, new Rectangle((int)(My.StatFirstSecondThirdColumnWidth + (i * My.StatOtherColumnsWidth) + (My.StatOtherColumnsWidth / 3.5)), (int)(My.CaptionHeigth + (My.RowsHeigth / 2)), (int)My.StatOtherColumnsWidth, (int)My.RowsHeigth), Color.Black, flags);
                }
                // The leading titles start Width / 40 from the left, which is 48 px at Width 1920.
                dwAdd = Width / 40;
                int y = (int)(My.CaptionHeigth + (My.RowsHeigth / 10));

                int y2 = (int)(My.CaptionHeigth + (My.RowsHeigth / 2));

                TextRenderer.DrawText(pic, "Ф.И.О. врача", DWFont, new Rectangle(dwAdd, y, (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), Color.Black, 0);

                TextRenderer.DrawText(pic, "Ф.И.О. медсестры", DWFontSmall, new Rectangle(dwAdd, y2, (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), Color.Black, 0);

                // The second column gets the caption colour so its white titles line up with the
                // state-name strip DrawMainGrid1 paints below it.
                pic.FillRectangle(new SolidBrush(AppSettings.Default.CaptionBgColor), My.StatFirstColumnWidth + dwAdd, My.CaptionHeigth + 1, My.StatSecondColumnWidth, (int)My.RowsHeigth);

                TextRenderer.DrawText(pic, "№", DWFont, new Rectangle((int)My.StatFirstColumnWidth + dwAdd, y, (int)My.StatSecondColumnWidth, (int)My.RowsHeigth), Color.White, flags);

                TextRenderer.DrawText(pic, "уч", DWFontSmall, new Rectangle((int)My.StatFirstColumnWidth + dwAdd, y2, (int)My.StatSecondColumnWidth, (int)My.RowsHeigth), Color.White, flags);

                TextRenderer.DrawText(pic, "№ каб.", DWFont, new Rectangle((int)(My.StatFirstColumnWidth + My.StatSecondColumnWidth + dwAdd), y, (int)My.StatThirdColumnWidth, (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default | TextFormatFlags.HorizontalCenter);

                TextRenderer.DrawText(pic, "отд.", DWFont, new Rectangle((int)(My.StatFirstColumnWidth + My.StatSecondColumnWidth + dwAdd), y2, (int)My.StatThirdColumnWidth, (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default | TextFormatFlags.HorizontalCenter);
            }
            else
            {
                //Фон дней нед.
                pic.FillRectangle(new SolidBrush(Color.White), new Rectangle((int)((My.SpecFirstColumnWidth / 40) + (ClientSize.Width / 50)), (int)(My.CaptionHeigth + (My.RowsHeigth / 10)), (int)(ClientSize.Width / 1.05), (int)My.RowsHeigth));

                DWFont = new Font(FontFamily.GenericSansSerif, (int)(My.RowsHeigth / 3), FontStyle.Bold, GraphicsUnit.Pixel);

                DWFontSmall = new Font(FontFamily.GenericSansSerif, (int)(My.RowsHeigth / 2.8), FontStyle.Bold, GraphicsUnit.Pixel);

                for (int i = 0; i < 7; i++)
                {
                    TextRenderer.DrawText(pic, (DateTime.Today.AddDays(i).Day + " ") + GetMonthName(DateTime.Today.AddDays(i).Month - 1), DWFont, new Rectangle((int)(My.SpecSecondColumnWidth + (i * My.SpecOtherColumnsWidth) + (My.SpecOtherColumnsWidth / 3.5)), (int)(My.CaptionHeigth + (My.RowsHeigth / 10)), (int)My.SpecOtherColumnsWidth, (int)My.RowsHeigth), AppSettings.Default.TableHeadColor, flags);
                    TextRenderer.DrawText(pic, rusDays[DateTime.Today.AddDays(i).DayOfWeek.ToString()], DWFontSmall, new Rectangle((int)(My.SpecSecondColumnWidth + (i * My.SpecOtherColumnsWidth) + (My.SpecOtherColumnsWidth / 3.5)), (int)(My.CaptionHeigth + (My.RowsHeigth / 2)), (int)My.SpecOtherColumnsWidth, (int)My.RowsHeigth), Color.Black, flags);
                }
                // x is the left margin of the specialists header, and x2 is where the place column
                // starts.
                int x = (int)((My.SpecFirstColumnWidth / 40) + (ClientSize.Width / 50));

                int x2 = (int)(My.SpecFirstColumnWidth + (ClientSize.Width / 50));

                int y = (int)(My.CaptionHeigth + (My.RowsHeigth / 10));

                int y2 = (int)(My.CaptionHeigth + (My.RowsHeigth / 2));

                TextRenderer.DrawText(pic, "Специалист", DWFont, new Rectangle(x, y, (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), Color.Black, 0);

                TextRenderer.DrawText(pic, "Ф.И.О. врача", DWFontSmall, new Rectangle(x, y2, (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), Color.Black, 0);

                TextRenderer.DrawText(pic, "№ каб.", DWFont, new Rectangle(x2, y, (int)(My.SpecSecondColumnWidth - My.SpecFirstColumnWidth), (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default | TextFormatFlags.HorizontalCenter);

                TextRenderer.DrawText(pic, "отд.", DWFont, new Rectangle(x2, y2, (int)(My.SpecSecondColumnWidth - My.SpecFirstColumnWidth), (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default | TextFormatFlags.HorizontalCenter);
            }

            // Both branches assign the two fonts, so disposing them here covers either layout.
            DWFont.Dispose();
            DWFontSmall.Dispose();
        }

        /// <summary>
        /// Paints the whole specialists table into grid, one RowsHeigth row per worker, each with
        /// text columns and seven day cells. When there are more workers than RowCount it also
        /// draws RowCount wrap rows that repeat the first workers, so MoveGrid can show a full
        /// window near the end. It must follow CreateGridContext for the same worker list, because
        /// the bitmap height comes from worker.Count.
        /// </summary>
        public void DrawMainGrid()
        {
            grid.FillRectangle(Brushes.White, new Rectangle(0, 0, ClientSize.Width, (int)((worker.Count + AppSettings.Default.RowCount) * My.RowsHeigth)));

            Font Font1 = new Font("Tahoma", (int)(My.RowsHeigth / 5.5), FontStyle.Regular, GraphicsUnit.Point);

            Font Font2 = new Font("Verdana", (int)(My.RowsHeigth / 5), FontStyle.Bold, GraphicsUnit.Point);

            int GapString = AppSettings.Default.RowCount;

            // The table fits, so it has no wrap rows and does not scroll. For an empty list this
            // also keeps the loop from running, so j % worker.Count never divides by zero.
            if (worker.Count <= AppSettings.Default.RowCount)
            {
                GapString = 0;
                grid.FillRectangle(new SolidBrush(AppSettings.Default.CaptionBgColor), 0, 0, (int)My.SpecSecondColumnWidth, (int)(My.RowsHeigth * worker.Count));
            }
            else
                grid.FillRectangle(new SolidBrush(AppSettings.Default.CaptionBgColor), 0, 0, (int)My.SpecSecondColumnWidth, (int)(My.RowsHeigth * (worker.Count + AppSettings.Default.RowCount)));

            Font FontSpec1;

            // Example: 10 workers and RowCount 8 make j run from 0 to 17, and rows 10 to 17 show
            // workers 0 to 7 again.
            for (int j = 0; j < worker.Count + GapString; j++)
            {
                string strInd1 = (j % worker.Count).ToString();

                TextFormatFlags flags = TextFormatFlags.EndEllipsis;

                // Even rows get the GridLineBgColor1 band across the full width, over the caption
                // colour. Odd rows keep the caption colour in the first two columns, so their
                // place and division are drawn in white.
                if (j % 2 == 0)
                {
                    //Четные
                    grid.FillRectangle(new SolidBrush(AppSettings.Default.GridLineBgColor1), new Rectangle(0, (int)(My.RowsHeigth * j), ClientSize.Width, (int)My.RowsHeigth));
                    TextRenderer.DrawText(grid, worker[strInd1].Name, Font2, new Rectangle(0, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 13)), (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.SpecEvenWorkerNameColor, flags);

                    TextRenderer.DrawText(grid, worker[strInd1].Worker, Font1, new Rectangle(0, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 2.8)), (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.SpecEvenWorkerWorkerColor, flags);

                    TextRenderer.DrawText(grid, worker[strInd1].Profile, Font1, new Rectangle(0, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 1.6)), (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.SpecEvenWorkerProfileColor, flags);

                    flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter;

                    FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 2.5), FontStyle.Bold, GraphicsUnit.Pixel);

                    TextRenderer.DrawText(grid, worker[strInd1].Place, FontSpec1, new Rectangle((int)My.SpecFirstColumnWidth, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 10)), (int)(My.SpecSecondColumnWidth - My.SpecFirstColumnWidth), (int)My.RowsHeigth), Color.Black, flags);

                    FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 4), FontStyle.Bold, GraphicsUnit.Pixel);

                    TextRenderer.DrawText(grid, worker[strInd1].Division, FontSpec1, new Rectangle((int)My.SpecFirstColumnWidth, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 1.8)), (int)(My.SpecSecondColumnWidth - My.SpecFirstColumnWidth), (int)My.RowsHeigth), Color.Black, flags);
                }
                else
                {
                    //=============================Нечетные
                    TextRenderer.DrawText(grid, worker[strInd1].Name, Font2, new Rectangle(0, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 10)), (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.SpecOddWorkerNameColor, flags);

                    TextRenderer.DrawText(grid, worker[strInd1].Worker, Font1, new Rectangle(0, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 1.8)), (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.SpecOddWorkerWorkerColor, flags);

                    TextRenderer.DrawText(grid, worker[strInd1].Profile, Font1, new Rectangle(0, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 1.6)), (int)My.SpecFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.SpecOddWorkerProfileColor, flags);

                    flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter;

                    FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 2.5), FontStyle.Bold, GraphicsUnit.Pixel);

                    TextRenderer.DrawText(grid, worker[strInd1].Place, FontSpec1, new Rectangle((int)My.SpecFirstColumnWidth, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 10)), (int)(My.SpecSecondColumnWidth - My.SpecFirstColumnWidth), (int)My.RowsHeigth), Color.White, flags);

                    FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 4), FontStyle.Bold, GraphicsUnit.Pixel);

                    TextRenderer.DrawText(grid, worker[strInd1].Division, FontSpec1, new Rectangle((int)My.SpecFirstColumnWidth, (int)((My.RowsHeigth * j) + (My.RowsHeigth / 1.8)), (int)(My.SpecSecondColumnWidth - My.SpecFirstColumnWidth), (int)My.RowsHeigth), Color.White, flags);
                }

                // Draws a 3 px rule along the top edge of every row.
                grid.DrawLine(new Pen(Color.Black, 3), 0, (int)(My.RowsHeigth * j), ClientSize.Width, (int)(My.RowsHeigth * j));

                for (int i = 0; i < 7; i++)
                {
                    string strInd = i.ToString();

                    int columnX = (int)(My.SpecSecondColumnWidth + i * My.SpecOtherColumnsWidth);

                    // The day-column rules span the whole bitmap height; they are drawn again for
                    // each row.
                    grid.DrawLine(Pens.Black, columnX, 0, columnX, (int)(My.RowsHeigth * (worker.Count + AppSettings.Default.RowCount)));

                    flags = TextFormatFlags.HorizontalCenter;

                    // An empty WorkTime leaves the cell blank, with no ticket boxes. A non-empty
                    // value needs at least 11 characters, or Substring throws.
                    if (worker[strInd1].Date[strInd].WorkTime.Length > 0)
                    {
                        FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 3.5), FontStyle.Bold, GraphicsUnit.Pixel);

                        // Characters 0–1 and 6–7 form the large line, so "08:00-14:30" gives "08 -
                        // 14". The next call draws characters 3–4 and 9–10 small above it, giving
                        // "00        30".
                        TextRenderer.DrawText(grid, worker[strInd1].Date[strInd].WorkTime.Substring(0, 2) + " - " + worker[strInd1].Date[strInd].WorkTime.Substring(6, 2), FontSpec1, new Rectangle((int)(My.SpecSecondColumnWidth + i * My.SpecOtherColumnsWidth - My.SpecOtherColumnsWidth / 20), (int)((My.RowsHeigth * j) + (My.RowsHeigth / 6)), (int)My.SpecOtherColumnsWidth, (int)My.RowsHeigth), Color.Black, flags);

                        FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 5), FontStyle.Bold, GraphicsUnit.Pixel);

                        TextRenderer.DrawText(grid, worker[strInd1].Date[strInd].WorkTime.Substring(3, 2) + "        " + worker[strInd1].Date[strInd].WorkTime.Substring(9, 2), FontSpec1, new Rectangle((int)(My.SpecSecondColumnWidth + i * My.SpecOtherColumnsWidth + 1 + My.SpecOtherColumnsWidth / 10), (int)((My.RowsHeigth * j) + (My.RowsHeigth / 20)), (int)My.SpecOtherColumnsWidth, (int)My.RowsHeigth), Color.Black, flags);


                        //шрифт для целого числа
                        FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 4), FontStyle.Bold, GraphicsUnit.Pixel);

                        flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

                        //Рисуем окошки для талонов
                        if (!offline)
                        {
                            // The ticket boxes sit in the lower half of the cell. With a 185.4 px
                            // column and RowsHeigth 100, the label box starts 7 px in and is 123
                            // px wide, the count box starts 132 px in and is 46 px wide, both are
                            // 41 px high, and both start 55 px below the row top.
                            int countBoxX = (int)((My.SpecSecondColumnWidth + (i * My.SpecOtherColumnsWidth)) + My.SpecOtherColumnsWidth / 1.4);

                            int labelBoxX = (int)((My.SpecSecondColumnWidth + (i * My.SpecOtherColumnsWidth)) + My.SpecOtherColumnsWidth / 24);

                            int boxY = (int)((My.RowsHeigth * j) + (My.RowsHeigth / 1.8));

                            int w0 = (int)(My.SpecOtherColumnsWidth / 4);

                            int w1 = (int)(My.SpecOtherColumnsWidth / 1.5);

                            int h = (int)(My.RowsHeigth / 2.4);

                            // Both "0" and an empty value count as no free tickets: the boxes get
                            // TicketBoxNoTicketsColor and show "0". Any other text is shown as
                            // given.
                            if (worker[strInd1].Date[strInd].FreeTickets == "0" || worker[strInd1].Date[strInd].FreeTickets == string.Empty)
                            {
                                SolidBrush TicketBgBrush = new SolidBrush(AppSettings.Default.TicketBoxNoTicketsColor);

                                grid.FillRectangle(TicketBgBrush, countBoxX, boxY, w0, h);

                                grid.FillRectangle(TicketBgBrush, labelBoxX, boxY, w1, h);

                                TextRenderer.DrawText(grid, "0", FontSpec1, new Rectangle(countBoxX, boxY, w0, h), Color.White, flags);

                                FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 4), FontStyle.Regular, GraphicsUnit.Pixel);

                                TextRenderer.DrawText(grid, AppSettings.Default.TicketWordAbout, FontSpec1, new Rectangle(labelBoxX, boxY, w1, h), Color.White, flags);
                            }
                            else
                            {
                                SolidBrush TicketBgBrush = new SolidBrush(AppSettings.Default.TicketBoxWithTicketsColor);

                                grid.FillRectangle(TicketBgBrush, countBoxX, boxY, w0, h);

                                grid.FillRectangle(TicketBgBrush, labelBoxX, boxY, w1, h);

                                TextRenderer.DrawText(grid, worker[strInd1].Date[strInd].FreeTickets, FontSpec1, new Rectangle(countBoxX, boxY, w0, h), Color.White, flags);

                                FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 4), FontStyle.Regular, GraphicsUnit.Pixel);

                                TextRenderer.DrawText(grid, AppSettings.Default.TicketWordAbout, FontSpec1, new Rectangle(labelBoxX, boxY, w1, h), Color.White, flags);
                            }
                        }
                    }
                }
                FontSpec1.Dispose();
            }
            Font1.Dispose();
            Font2.Dispose();
        }

        /// <summary>
        /// Paints the states table into grid1. Each state is a group of consecutive rows, one per
        /// worker in StateWorker, with the state name centred in the second column across the
        /// group. CountPost is the running row index over all groups, so row positions and the band
        /// alternation carry across group edges. When the total exceeds RowCount, the loop
        /// continues for RowCount more groups taken cyclically; that is the tail CreateGridContext
        /// sized the bitmap for.
        /// </summary>
        public void DrawMainGrid1()
        {
            int CountPost = 0;

            grid1.FillRectangle(Brushes.White, new Rectangle(0, 0, ClientSize.Width, (int)((My.WorkerToStatesCount + AppSettings.Default.RowCount) * My.RowsHeigth)));

            Font Font1 = new Font("Tahoma", (int)(My.RowsHeigth / 5.5), FontStyle.Regular, GraphicsUnit.Point);

            Font Font2 = new Font("Verdana", (int)(My.RowsHeigth / 5), FontStyle.Bold, GraphicsUnit.Point);

            int GapString;

            // Whole groups are repeated, so the wrap can add more than RowCount rows.
            if (My.WorkerToStatesCount <= AppSettings.Default.RowCount)
            {
                GapString = 0;
            }
            else
            {
                GapString = AppSettings.Default.RowCount;
            }

            Font FontSpec1;

            // WorkerToStatesCount must be current from Recall. An empty StatesList then gives 0
            // rows, so GapString is 0 and the loop never runs, and st % StatesList.Count never
            // divides by zero.
            for (int st = 0; st < StatesList.Count + GapString; st++)
            {
                string strInd2 = (st % StatesList.Count).ToString();

                for (int j = 0; j < StatesList[strInd2].StateWorker.Count; j++)
                {
                    string strInd1 = j.ToString();

                    TextFormatFlags flags = TextFormatFlags.Default;

                    // Odd or even is decided by CountPost, not j, so the bands alternate across
                    // the whole table.
                    if (CountPost % 2 == 0)
                    {
                        //Четные
                        grid1.FillRectangle(new SolidBrush(AppSettings.Default.GridLineBgColor1), new Rectangle(0, (int)(My.RowsHeigth * CountPost), ClientSize.Width, (int)My.RowsHeigth));
                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Name, Font2, new Rectangle(0, (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 13)), (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.StatEvenWorkerNameColor, flags);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Worker, Font1, new Rectangle(0, (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 2.8)), (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.StatEvenWorkerWorkerColor, flags);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Profile, Font1, new Rectangle(0, (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 1.6)), (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.StatEvenWorkerProfileColor, flags);

                        FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 2.5), FontStyle.Bold, GraphicsUnit.Pixel);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Place, FontSpec1, new Rectangle((int)(My.StatFirstColumnWidth + My.StatSecondColumnWidth), (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 10)), (int)My.StatThirdColumnWidth, (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default);

                        FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 4), FontStyle.Bold, GraphicsUnit.Pixel);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Division, FontSpec1, new Rectangle((int)(My.StatFirstColumnWidth + My.StatSecondColumnWidth), (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 1.8)), (int)My.StatThirdColumnWidth, (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default);
                    }
                    else
                    {
                        //=============================Нечетные
                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Name, Font2, new Rectangle(0, (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 10)), (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.StatOddWorkerNameColor, flags);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Worker, Font1, new Rectangle(0, (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 1.8)), (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.StatOddWorkerWorkerColor, flags);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Profile, Font1, new Rectangle(0, (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 1.6)), (int)My.StatFirstColumnWidth, (int)My.RowsHeigth), AppSettings.Default.StatOddWorkerProfileColor, flags);

                        FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 2.5), FontStyle.Bold, GraphicsUnit.Pixel);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Place, FontSpec1, new Rectangle((int)(My.StatFirstColumnWidth + My.StatSecondColumnWidth), (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 10)), (int)My.StatThirdColumnWidth, (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default);

                        FontSpec1 = new Font(FontFamily.GenericSerif, (int)(My.RowsHeigth / 4), FontStyle.Bold, GraphicsUnit.Pixel);

                        TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Division, FontSpec1, new Rectangle((int)(My.StatFirstColumnWidth + My.StatSecondColumnWidth), (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 1.8)), (int)My.StatThirdColumnWidth, (int)My.RowsHeigth), Color.Black, TextFormatFlags.Default);
                    }
                    // Draws a 2 px rule between workers of the same group. A group's first row
                    // gets no rule here; the thick rule under the previous group, or the top
                    // border, marks its edge.
                    if (StatesList[strInd2].StateWorker.Count > 1 && j > 0)
                        grid1.DrawLine(new Pen(Color.Black, 2), 0, (int)(My.RowsHeigth * CountPost), ClientSize.Width, (int)(My.RowsHeigth * CountPost));

                    for (int i = 0; i < 7; i++)
                    {
                        string strInd = i.ToString();

                        int columnX = (int)(My.StatFirstSecondThirdColumnWidth + i * My.StatOtherColumnsWidth);

                        grid1.DrawLine(Pens.Black, columnX, 0, columnX, (int)((My.WorkerToStatesCount + AppSettings.Default.RowCount) * My.RowsHeigth));

                        flags = TextFormatFlags.HorizontalCenter;

                        // Same cell rule as the specialists table: an empty WorkTime leaves the
                        // cell blank, and otherwise at least 11 characters are needed.
                        if (StatesList[strInd2].StateWorker[strInd1].Date[strInd].WorkTime.Length > 0)
                        {
                            FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 3.5), FontStyle.Bold, GraphicsUnit.Pixel);

                            TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Date[strInd].WorkTime.Substring(0, 2) + " - " + StatesList[strInd2].StateWorker[strInd1].Date[strInd].WorkTime.Substring(6, 2), FontSpec1, new Rectangle((int)(My.StatFirstSecondThirdColumnWidth + i * My.StatOtherColumnsWidth - My.StatOtherColumnsWidth / 20), (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 6)), (int)My.StatOtherColumnsWidth, (int)My.RowsHeigth), Color.Black, flags);

                            FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 5), FontStyle.Bold, GraphicsUnit.Pixel);

                            TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Date[strInd].WorkTime.Substring(3, 2) + "        " + StatesList[strInd2].StateWorker[strInd1].Date[strInd].WorkTime.Substring(9, 2), FontSpec1, new Rectangle((int)(My.StatFirstSecondThirdColumnWidth + i * My.StatOtherColumnsWidth + 1 + My.StatOtherColumnsWidth / 10), (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 20)), (int)My.StatOtherColumnsWidth, (int)My.RowsHeigth), Color.Black, flags);


                            //шрифт для целого числа
                            FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 4), FontStyle.Bold, GraphicsUnit.Pixel);

                            flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

                            //Рисуем окошки для талонов

                            if (!offline)
                            {
                                // Box geometry is the same as in DrawMainGrid, measured from the
                                // Stat day-column edges.
                                int countBoxX = (int)((My.StatFirstSecondThirdColumnWidth + (i * My.StatOtherColumnsWidth)) + My.StatOtherColumnsWidth / 1.4);

                                int labelBoxX = (int)((My.StatFirstSecondThirdColumnWidth + (i * My.StatOtherColumnsWidth)) + My.StatOtherColumnsWidth / 24);

                                int boxY = (int)((My.RowsHeigth * CountPost) + (My.RowsHeigth / 1.8));

                                int w0 = (int)(My.StatOtherColumnsWidth / 4);

                                int w1 = (int)(My.StatOtherColumnsWidth / 1.5);

                                int h = (int)(My.RowsHeigth / 2.4);

                                if (StatesList[strInd2].StateWorker[strInd1].Date[strInd].FreeTickets == "0" || StatesList[strInd2].StateWorker[strInd1].Date[strInd].FreeTickets == string.Empty)
                                {
                                    SolidBrush TicketBgBrush = new SolidBrush(AppSettings.Default.TicketBoxNoTicketsColor);

                                    grid1.FillRectangle(TicketBgBrush, countBoxX, boxY, w0, h);

                                    grid1.FillRectangle(TicketBgBrush, labelBoxX, boxY, w1, h);

                                    TextRenderer.DrawText(grid1, "0", FontSpec1, new Rectangle(countBoxX, boxY, w0, h), Color.White, flags);

                                    FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 4), FontStyle.Regular, GraphicsUnit.Pixel);

                                    TextRenderer.DrawText(grid1, AppSettings.Default.TicketWordAbout, FontSpec1, new Rectangle(labelBoxX, boxY, w1, h), Color.White, flags);
                                }
                                else
                                {
                                    SolidBrush TicketBgBrush = new SolidBrush(AppSettings.Default.TicketBoxWithTicketsColor);

                                    grid1.FillRectangle(TicketBgBrush, countBoxX, boxY, w0, h);

                                    grid1.FillRectangle(TicketBgBrush, labelBoxX, boxY, w1, h);

                                    TextRenderer.DrawText(grid1, StatesList[strInd2].StateWorker[strInd1].Date[strInd].FreeTickets, FontSpec1, new Rectangle(countBoxX, boxY, w0, h), Color.White, flags);

                                    FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 4), FontStyle.Regular, GraphicsUnit.Pixel);

                                    TextRenderer.DrawText(grid1, AppSettings.Default.TicketWordAbout, FontSpec1, new Rectangle(labelBoxX, boxY, w1, h), Color.White, flags);
                                }
                            }
                        }
                    }
                    // Advances the running row index after each worker, so the caption block below
                    // can find the group's first row.
                    CountPost++;
                }

                // Fills the caption strip for the group just finished. It starts at the group's
                // first row, (CountPost - count) * RowsHeigth + 1, and stops 4 px short of its
                // end. A group of 3 ending at CountPost 8 with RowsHeigth 100 covers y 501 to 797.
                grid1.FillRectangle(new SolidBrush(AppSettings.Default.CaptionBgColor), (int)My.StatFirstColumnWidth, (int)((CountPost - StatesList[strInd2].StateWorker.Count) * My.RowsHeigth) + 1, My.StatSecondColumnWidth, (int)(StatesList[strInd2].StateWorker.Count * My.RowsHeigth - 4));

                // Thick rule 2 px above the group's bottom edge: y 798 in that example.
                grid1.DrawLine(new Pen(Color.Black, 3), 0, (int)((My.RowsHeigth * CountPost) - 2), ClientSize.Width, (int)((My.RowsHeigth * CountPost) - 2));

                TextFormatFlags flags3 = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

                FontSpec1 = new Font("Verdana", (int)(My.RowsHeigth / 2.8), FontStyle.Bold, GraphicsUnit.Pixel);

                // The state name is centred in the same rectangle as the strip.
                TextRenderer.DrawText(grid1, StatesList[strInd2].StateName, FontSpec1, new Rectangle((int)My.StatFirstColumnWidth, (int)((CountPost - StatesList[strInd2].StateWorker.Count) * My.RowsHeigth) + 1, (int)My.StatSecondColumnWidth, (int)((StatesList[strInd2].StateWorker.Count * My.RowsHeigth) - 4)), Color.White, flags3);

                FontSpec1.Dispose();
            }
            Font1.Dispose();
            Font2.Dispose();

            // Drawn last so the first row's band does not cover the top border.
            grid1.DrawLine(new Pen(Color.Black, 3), 0, 0, ClientSize.Width, 0);
        }

        /// <summary>
        /// Copies RowCount rows of the current table, starting sdvig pixels down, into pic below
        /// the caption, first row and header row. It then draws a paged progress bar near the
        /// bottom and presents grafx to the window. My.CurrentDetails 1 reads hBmp and any other
        /// value reads hBmp1. RowCountScroll must be above 0, because it divides.
        /// </summary>
        public void MoveGrid(Graphics pic, float sdvig)
        {
            int DWLine = 0;

            if (My.CurrentDetails == 1)
            {
                if (worker.Count > 0)
                {
                    // DWLine is the number of pages of RowCountScroll rows, rounded up: 23 rows
                    // with RowCountScroll 5 give 1 + 4 = 5.
                    if (worker.Count % AppSettings.Default.RowCountScroll > 0)
                        DWLine = 1;

                    DWLine += worker.Count / AppSettings.Default.RowCountScroll;

                    // At Width 1920 each segment is (1920 - 96) / 5 = 364 px.
                    int DWLineWidth = (ClientSize.Width - ClientSize.Width / 20) / DWLine;

                    Image gridImage = Image.FromHbitmap(hBmp);

                    // The source window starts at x 0, y sdvig and is RowCount rows high. It is
                    // drawn at x Width / 40 and y TopModuleHeigth + RowsHeigth, leaving the header
                    // row DrawDays painted.
                    pic.DrawImage(gridImage, ClientSize.Width / 40, (int)(My.TopModuleHeigth + My.RowsHeigth), new Rectangle(0, (int)sdvig, ClientSize.Width - ClientSize.Width / 20, (int)(My.RowsHeigth * AppSettings.Default.RowCount)), GraphicsUnit.Pixel);

                    gridImage.Dispose();

                    // The bar is shown only when the table scrolls.
                    if (worker.Count > AppSettings.Default.RowCount)
                    {
                        for (int i = 0; i < DWLine; i++)
                        {
                            // Draws one light segment per page, 14 px high, with 2 px gaps between
                            // them.
                            pic.FillRectangle(new SolidBrush(Color.FromArgb(242, 251, 229)), new Rectangle(ClientSize.Width / 40 + 2 + i * DWLineWidth, ClientSize.Height - ClientSize.Height / 46, DWLineWidth - 2, 14));
                        }

                        // The filled length grows with the offset and starts one segment ahead.
                        // With pages of 5 * 100 px, sdvig 0 gives 364 px, and sdvig 750 gives 364
                        // * (1.5 + 1) = 910 px.
                        pic.FillRectangle(new SolidBrush(Color.FromArgb(19, 78, 158)), new Rectangle(ClientSize.Width / 40, ClientSize.Height - ClientSize.Height / 46, (int)(DWLineWidth * ((sdvig / (AppSettings.Default.RowCountScroll * My.RowsHeigth)) + 1)), 14));
                    }
                }
            }
            else
            {
                if (My.WorkerToStatesCount > 0)
                {
                    if (My.WorkerToStatesCount % AppSettings.Default.RowCountScroll > 0)
                        DWLine = 1;

                    DWLine += My.WorkerToStatesCount / AppSettings.Default.RowCountScroll;

                    int DWLineWidth = (ClientSize.Width - ClientSize.Width / 20) / DWLine;

                    // States layout: same window and bar as the specialists layout, measured in
                    // rows of all groups together.
                    Image gridImage = Image.FromHbitmap(hBmp1);

                    pic.DrawImage(gridImage, ClientSize.Width / 40, (int)(My.TopModuleHeigth + My.RowsHeigth), new Rectangle(0, (int)sdvig, ClientSize.Width - ClientSize.Width / 20, (int)(My.RowsHeigth * AppSettings.Default.RowCount)), GraphicsUnit.Pixel);

                    gridImage.Dispose();

                    if (My.WorkerToStatesCount > AppSettings.Default.RowCount)
                    {
                        for (int i = 0; i < DWLine; i++)
                        {
                            pic.FillRectangle(new SolidBrush(Color.FromArgb(242, 251, 229)), new Rectangle(ClientSize.Width / 40 + 2 + i * DWLineWidth, ClientSize.Height - ClientSize.Height / 46, DWLineWidth - 2, 14));
                        }

                        pic.FillRectangle(new SolidBrush(Color.FromArgb(19, 78, 158)), new Rectangle(ClientSize.Width / 40, ClientSize.Height - ClientSize.Height / 46, (int)(DWLineWidth * ((sdvig / (AppSettings.Default.RowCountScroll * My.RowsHeigth)) + 1)), 14));
                    }
                }
            }

            // Finalizers run here while the UI thread waits, not on their own thread while it draws.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            // Presents the frame. Timer1_Tick relies on this call to show each scroll step.
            using (Graphics window = Graphics.FromHwnd(Handle))
                grafx.Render(window);
        }

        /// <summary>
        /// Repaints the static frame into pic: background image, caption with the layout title,
        /// optional first-row image, column rules above the table, offline note, version, and the
        /// header row through DrawDays. It calls Recall itself, so it picks up a new size. It does
        /// not present the frame; MoveGrid or an explicit Render does that.
        /// </summary>
        public void DrawGrid(Graphics pic)
        {
            var DWPen1 = new Pen(Color.Black, 2);

            Recall();

            // Paths are relative to the working directory. A missing file makes Image.FromFile
            // throw; Form1_Resize and OfflineTimer_Tick catch that, and other callers let it
            // propagate.
            Image backImage = Image.FromFile("Images/bg.png");

            Image firstRowImage = Image.FromFile("Images/fr.png");

            Image tableBgImage = Image.FromFile("Images/tbg.png");

            //Очищаем область
            pic.FillRectangle(Brushes.White, 0, 0, Width, Height);

            //Фон рисуем
            pic.DrawImage(backImage, new Rectangle(0, 0, ClientSize.Width, ClientSize.Height), new Rectangle(0, 0, backImage.Width, backImage.Height), GraphicsUnit.Pixel);

            //Вертикальные линии
            pic.DrawLine(DWPen1, My.SpecFirstColumnWidth + (ClientSize.Width / 50), My.CaptionHeigth, My.SpecFirstColumnWidth + (ClientSize.Width / 50), My.TopModuleHeigth);

            // The rules in the band between the caption and the table sit at the Spec day-column
            // edges in both layouts.
            for (int i = 0; i < 7; i++)
                pic.DrawLine(DWPen1, (int)(My.SpecSecondColumnWidth + i * My.SpecOtherColumnsWidth + (My.SpecOtherColumnsWidth / 3.5)), My.CaptionHeigth, (int)(My.SpecSecondColumnWidth + (i * My.SpecOtherColumnsWidth) + (My.SpecOtherColumnsWidth / 3.5)), My.TopModuleHeigth);

            //Верхний ряд
            if (AppSettings.Default.ShowFirstRow)
                pic.DrawImage(firstRowImage, new Rectangle(ClientSize.Width / 120, (int)(My.CaptionHeigth + My.RowsHeigth), ClientSize.Width - ClientSize.Width / 60, (int)My.FirstRowHeigth), new Rectangle(0, 0, firstRowImage.Width, firstRowImage.Height), GraphicsUnit.Pixel);

            TextFormatFlags flags = TextFormatFlags.HorizontalCenter;

            // The caption font is 1/1.4 of the caption height, so an 80 px caption gives a 57 px
            // font.
            Font DLineFont = new Font(FontFamily.GenericSansSerif, (int)(My.CaptionHeigth / 1.4), FontStyle.Bold, GraphicsUnit.Pixel);

            if (My.CurrentDetails == 0)
                TextRenderer.DrawText(pic, AppSettings.Default.CaptionTextStatesSchedule, DLineFont, new Rectangle(0, 0, Width, (int)My.CaptionHeigth), Color.White, flags);
            else
                TextRenderer.DrawText(pic, AppSettings.Default.CaptionTextSpecsSchedule, DLineFont, new Rectangle(0, 0, Width, (int)My.CaptionHeigth), Color.White, flags);

            // The offline note is right-aligned in the caption, over the title.
            if (offline)
            {
                DLineFont = new Font(FontFamily.GenericSansSerif, (int)(My.CaptionHeigth / 2.4), FontStyle.Bold, GraphicsUnit.Pixel);

                TextRenderer.DrawText(pic, "Нет связи...", DLineFont, new Rectangle(0, 0, Width, (int)My.CaptionHeigth), Color.Yellow, TextFormatFlags.Right);
            }
            DLineFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular, GraphicsUnit.Pixel);

            // With no version.txt, version is null and the text is just "v. ".
            TextRenderer.DrawText(pic, "v. " + version, DLineFont, new Rectangle(0, Height - 14, 100, 13), Color.Black, 0);

            // Always draws the header into grafx, whatever pic was passed.
            DrawDays(grafx.Graphics);

            backImage.Dispose();
            firstRowImage.Dispose();
            tableBgImage.Dispose();
        }

        /// <summary>
        /// Draws a no-connection message across the form, then the offline image over the whole
        /// client area, into grafx. The image comes after the text, so the text shows only where
        /// the image is transparent. It does not render; Timer1_Tick does that right after the
        /// call.
        /// </summary>
        public void ShowOffLine()
        {
            Font PosFont = new Font(FontFamily.GenericSansSerif, (int)My.CaptionHeigth, FontStyle.Bold, GraphicsUnit.Pixel);

            Image offlineImage = Image.FromFile("Images/offline.png");

            TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;

            TextRenderer.DrawText(grafx.Graphics, "НЕТ СОЕДИНЕНИЯ С СЕРВЕРОМ", PosFont, new Rectangle(0, 0, Width, Height), Color.Black, flags);

            grafx.Graphics.DrawImage(offlineImage, 0, 0, ClientSize.Width, ClientSize.Height);

            offlineImage.Dispose();
        }
        
        /// <summary>
        /// Asks the message service for 7 days of specialist schedules starting now and rebuilds
        /// worker from the reply. The list is replaced only when ResultName is "SpecsSchedule"; any
        /// other answer keeps the old rows but still clears offline. Any exception sets offline,
        /// starts offlinetimer and is logged, so the caller never sees it.
        /// </summary>
        private void LoadXML()
        {

            try
            {
                DataObject obj = DataObject.GetNewInstance("GetSpecsSchedule");

                obj.SetDateTime("DateBegin", DateTime.Now);

                obj.SetInt("Count", 7);

                // A null LpuCode, BranchCode or DivCode setting leaves that field out of the
                // request.
                if (AppSettings.Default.LpuCode != null)
                    obj.SetString("LpuCode", AppSettings.Default.LpuCode);

                if (AppSettings.Default.BranchCode != null)
                    obj.SetString("BranchCode", AppSettings.Default.BranchCode);

                if (AppSettings.Default.DivCode != null)
                    obj.SetString("DivCode", AppSettings.Default.DivCode);


                MsgResponse response;

                // The client is built from the "MsgService" endpoint configuration and disposed as
                // soon as the call returns.
                using (MsgServiceClient client = new MsgServiceClient("MsgService"))
                {
                    MsgRequest request = new MsgRequest
                    {
                        Name = "InfoPanel",
                        XML = DataObject.Serialize(obj)
                    };

                    response = client.Operation(request);
                }

                if (response.ResultName == "SpecsSchedule")
                {
                    int DWCount = 0;

                    Workers w = new Workers();

                    WorkersDate WDate = new WorkersDate();

                    // Cleared only after a matching reply. An exception while reading posts leaves
                    // worker holding just the posts read so far.
                    worker.Clear();

                    foreach (DataObject post in DataObject.Deserialize(response.XML).GetList("Posts"))
                    {

                        w.Name = post.GetString("Name");

                        w.Worker = post.GetString("Worker");
                        w.Place = post.GetString("Place");
                        w.Division = post.GetString("Profile");
                        w.Date = new SortedList<string, WorkersDate>();

                        foreach (DataObject day in post.GetList("Dates"))
                        {
                            WDate.WorkTime = day.GetString("WorkTime");

                            WDate.FreeTickets = day.GetString("FreeTickets");

                            // Days are keyed by the reply's "Index" strings, and drawing looks up
                            // "0" to "6". A repeated Index makes Add throw, which lands in the
                            // catch.
                            w.Date.Add(day.GetString("Index"), WDate);
                        }

                        // Row keys are consecutive decimal strings in arrival order, which the
                        // draw loops expect.
                        worker.Add(DWCount.ToString(), w);

                        DWCount++;
                    }
                }

                offline = false;
            }
            catch (Exception ex)
            {
                offline = true;

                offlinetimer.Start();

                WriteLogEx(ex);
            }
        }

        /// <summary>
        /// Same exchange as LoadXML, but for "GetStatesSchedule". It rebuilds StatesList only when
        /// ResultName is "StatesSchedule", and each state carries its own worker list.
        /// </summary>
        private void LoadXML2()
        {

            try
            {
                DataObject obj = DataObject.GetNewInstance("GetStatesSchedule");

                obj.SetDateTime("DateBegin", DateTime.Now);

                obj.SetInt("Count", 7);

                if (AppSettings.Default.LpuCode != null)
                    obj.SetString("LpuCode", AppSettings.Default.LpuCode);

                if (AppSettings.Default.BranchCode != null)
                    obj.SetString("BranchCode", AppSettings.Default.BranchCode);

                if (AppSettings.Default.DivCode != null)
                    obj.SetString("DivCode", AppSettings.Default.DivCode);

                MsgResponse response;

                using (MsgServiceClient client = new MsgServiceClient("MsgService"))
                {
                    MsgRequest request = new MsgRequest
                    {
                        Name = "InfoPanel",
                        XML = DataObject.Serialize(obj)
                    };

                    response = client.Operation(request);
                }

                if (response.ResultName == "StatesSchedule")
                {
                    // WorkerCount restarts at 0 for each state, so every StateWorker list is keyed
                    // from "0".
                    int WorkerCount = 0;

                    int StateCount = 0;

                    States state = new States();

                    Workers w = new Workers();

                    WorkersDate WDate = new WorkersDate();

                    StatesList.Clear();

                    foreach (DataObject stateData in DataObject.Deserialize(response.XML).GetList("States"))
                    {
                        state.StateName = stateData.GetString("Name");
                        state.StateWorker = new SortedList<string, Workers>();
                        WorkerCount = 0;
                        foreach (DataObject post in stateData.GetList("Posts"))
                        {
                            w.Name = post.GetString("Worker");
                            w.Worker = post.GetString("Sister");
                            w.Place = post.GetString("Place");
                            w.Division = post.GetString("Division");
                            w.Profile = post.GetString("Profile");
                            // 1-based position of the worker within its state.
                            w.Position = WorkerCount + 1;
                            w.Date = new SortedList<string, WorkersDate>();
                            foreach (DataObject day in post.GetList("Dates"))
                            {
                                WDate.WorkTime = day.GetString("WorkTime");

                                WDate.FreeTickets = day.GetString("FreeTickets");

                                w.Date.Add(day.GetString("Index"), WDate);
                            }
                            state.StateWorker.Add(WorkerCount.ToString(), w);
                            WorkerCount++;
                        }
                        // State keys are decimal strings in arrival order, as Recall,
                        // DrawMainGrid1 and GetGroupsHeigth expect.
                        StatesList.Add(StateCount.ToString(), state);
                        StateCount++;
                    }
                }
                offline = false;
            }
            catch (Exception ex)
            {
                offline = true;
                offlinetimer.Start();
                WriteLogEx(ex);
            }
        }

        private void WriteLogEx(Exception ex)
        {
            // Logs the full exception text, including the stack trace.
            WriteLogEx(ex.ToString());
        }

        private void WriteLogEx(string logtext)
        {
            // Appends to InfoPanel.log in the working directory as is, with no newline or
            // separator between entries.
            File.AppendAllText("InfoPanel.log", logtext, Encoding.Default);
        }

        private string GetVersion()
        {
            // version.txt is looked up next to the program, not in the working directory.
            string versionFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.txt");
            if (!File.Exists(versionFileName))
            {
                return null;
            }
            return File.ReadAllText(versionFileName);
        }

        /// <summary>
        /// One-time setup. It stops offlinetimer, which the designer starts enabled; builds the
        /// back buffer and day labels; loads both lists; draws the frame and both tables; and shows
        /// the states layout first (CurrentDetails 0). The buffer must exist before any drawing,
        /// and CreateGridContext must come before the table drawing.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            version = GetVersion();

            offlinetimer.Stop();

            context = BufferedGraphicsManager.Current;

            rusDays.Add("Monday", "ПН");
            rusDays.Add("Tuesday", "ВТ");
            rusDays.Add("Wednesday", "СР");
            rusDays.Add("Thursday", "ЧТ");
            rusDays.Add("Friday", "ПТ");
            rusDays.Add("Saturday", "СБ");
            rusDays.Add("Sunday", "ВС");

            My.CurrentDetails = 0;

            // The limit is one pixel larger than the form, so a buffer the size of the form stays
            // within the context's limit.
            context.MaximumBuffer = new Size(Width + 1, Height + 1);

            grafx = context.Allocate(this.CreateGraphics(),new Rectangle(0, 0, Width, Height));

            LoadXML();

            LoadXML2();

            DrawGrid(grafx.Graphics);

            Recall();

            CreateGridContext();

            DrawMainGrid();

            DrawMainGrid1();

            MoveGrid(grafx.Graphics, 0);

            using (Graphics window = Graphics.FromHwnd(Handle))
                grafx.Render(window);

            // Raises Paint, which rebuilds only when offline.
            Invalidate();
        }


        /// <summary>
        /// Rebuilds the whole screen from the lists already held, but only while offline. Online,
        /// Timer1_Tick repaints through MoveGrid, so Paint draws nothing.
        /// </summary>
        private void Form1_Paint(object sender, PaintEventArgs e)
        {
            if (offline)
            {
                DrawGrid(grafx.Graphics);

                Recall();

                CreateGridContext();

                DrawMainGrid();

                DrawMainGrid1();

                MoveGrid(grafx.Graphics, 0);
            }
        }

        /// <summary>
        /// Redraws only the frame. The tables were already rebuilt during Resize.
        /// </summary>
        private void Form1_ResizeEnd(object sender, EventArgs e)
        {
            DrawGrid(grafx.Graphics);
        }

        /// <summary>
        /// context is null until Form1_Load, so earlier Resize events do nothing. The buffer is
        /// replaced at the new size. The tables are rebuilt only when specialists exist. All
        /// exceptions are swallowed.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            try
            {
                if (context != null)
                {
                    context.MaximumBuffer = new Size(Width + 1, Height + 1);

                    if (grafx != null)
                    {
                        grafx.Dispose();
                        grafx = null;
                    }

                    // The Graphics serves only as the allocation target and is disposed right
                    // away.
                    using (Graphics target = this.CreateGraphics())
                        grafx = context.Allocate(target, new Rectangle(0, 0, Width, Height));

                    DrawGrid(grafx.Graphics);

                    if (worker.Count > 0)
                    {
                        CreateGridContext();

                        DrawMainGrid();

                        DrawMainGrid1();
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Returns the number of worker rows in Count states starting at StartIndex; these are
        /// rows, and the caller multiplies by RowsHeigth. Every key looked up must exist, so
        /// StartIndex must be at least 0 and StartIndex + Count at most StatesList.Count. It also
        /// writes " = " and the sum into the form's Text.
        /// </summary>
        private float GetGroupsHeigth(int StartIndex, int Count)
        {
            float sm = 0;
            for (int i = StartIndex; i < StartIndex + Count; i++)
            {
                sm += StatesList[i.ToString()].StateWorker.Count;
            }
            this.Text = " = " + sm.ToString();
            return sm;
        }

        /// <summary>
        /// Pauses the 20 ms scroll tick; StartTimer resumes it.
        /// </summary>
        public void StopTimer()
        {
            timer1.Stop();
        }

        public void StartTimer()
        {
            timer1.Start();
        }

        /// <summary>
        /// One animation step every 20 ms, so 50 ticks make a second. Checks run in this order: no
        /// data at all; the specialists layout (My.CurrentDetails 1) with empty, fitting and
        /// scrolling cases; then the states layout with the same three cases. A table that fits
        /// holds still for a time based on its rows, then the layout toggles and the data reloads.
        /// A long table scrolls page by page with a cosine ease, pauses between pages and switches
        /// layout after the last page.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            //нет сотрудников
            if (worker.Count == 0 && StatesList.Count == 0)
            {
                sch++;
                // With ScrollWaitInterval 50 the no-data screen is redrawn every 500 ticks, which
                // is 10 s. Until then the tick falls through to the layout checks.
                if (sch == AppSettings.Default.ScrollWaitInterval * 10)
                {
                    sch = 0;
                    DrawGrid(grafx.Graphics);
                    ShowOffLine();
                    using (Graphics window = Graphics.FromHwnd(Handle))
                        grafx.Render(window);
                    // Starts the retry timer only when it is not already running.
                    if (offlinetimer != null && !offlinetimer.Enabled)
                    {
                        offline = true;
                        offlinetimer.Start();

                    }
                    return;
                }
            }

            if (My.CurrentDetails == 1)
            {
                if (worker.Count == 0)
                {
                    if (My.CurrentDetails == 0)
                    {
                        if (worker.Count > 0)
                        {
                            My.CurrentDetails = 1;
                        }
                    }
                    else
                    {
                        // With no specialists, the tick switches to states when they have rows,
                        // redrawing the states table and frame before showing it.
                        if (My.WorkerToStatesCount > 0)
                        {
                            My.CurrentDetails = 0;
                            DrawMainGrid1();
                            DrawGrid(grafx.Graphics);
                            MoveGrid(grafx.Graphics, 0);
                        }

                    }
                    return;
                }

                // The table fits, so it holds still. With ScrollWaitInterval 50 and 6 workers the
                // hold lasts 300 ticks, which is 6 s.
                if (worker.Count <= AppSettings.Default.RowCount)
                {
                    sch++;
                    dDY = 0;
                    MoveGrid(grafx.Graphics, 0);
                    if ((sch == AppSettings.Default.ScrollWaitInterval * (worker.Count)))
                    {
                        dDY = 0;
                        sch = 0;
                        DY = 0;

                        if (My.CurrentDetails == 0)
                        {
                            My.CurrentDetails = 1;
                        }
                        else
                        {
                            // Switches to states only when any exist; otherwise the specialists
                            // stay.
                            if (StatesList.Count > 0)
                            {
                                My.CurrentDetails = 0;
                            }
                        }
                        //Читаем сотрудников
                        if (!offline)
                        {
                            // Ticks stay off while both lists reload and the bitmaps are rebuilt.
                            timer1.Stop();
                            //Читаем сотрудников
                            LoadXML();
                            LoadXML2();

                            CreateGridContext();

                            DrawMainGrid();

                            DrawMainGrid1();
                            timer1.Start();
                        }
                        DrawGrid(grafx.Graphics);
                        MoveGrid(grafx.Graphics, 0);
                    }
                    return;
                }

                // Scroll range L = (count - (RowCountScroll - count % RowCountScroll)) *
                // RowsHeigth. With 23 rows, RowCountScroll 5 and RowsHeigth 100: 23 % 5 = 3, 23 -
                // 2 = 21 rows, so L = 2100 px. With 20 rows: 20 - 5 = 15 rows, so L = 1500 px. DY
                // stops at L - 1, where the end-of-range hold below counts its ticks.
                DY = Math.Min(DY, ((worker.Count - (AppSettings.Default.RowCountScroll - worker.Count % AppSettings.Default.RowCountScroll)) * My.RowsHeigth) - 1);

                MoveGrid(grafx.Graphics, DY);

                // The pause condition is a speed under 1.15 px per tick while not yet at the end.
                // At the start of a pass dDY is 0, so scrolling begins with a pause.
                if ((dDY < 1.15) && (DY < ((worker.Count - (AppSettings.Default.RowCountScroll - worker.Count % AppSettings.Default.RowCountScroll)) * My.RowsHeigth) - 1))
                {
                    sch++;
                    dDY = 0;
                    // After ScrollWaitInterval ticks, dDY 2 lifts the speed above the threshold so
                    // scrolling resumes. Only the specialists are reloaded here.
                    if (sch == AppSettings.Default.ScrollWaitInterval)
                    {
                        dDY = 2;
                        sch = 0;
                        if (!offline)
                        {
                            timer1.Stop();
                            //Читаем сотрудников
                            LoadXML();

                            CreateGridContext();

                            DrawMainGrid();

                            DrawMainGrid1();

                            timer1.Start();
                        }
                    }
                }
                else
                {
                    // Ease: phase = DY mod page / page, where page = RowCountScroll * RowsHeigth,
                    // and speed = cos(phase * π/2) * 4 * RowCountScroll + 1. With RowCountScroll 5
                    // and a 500 px page, DY 0 gives 21 px, DY 250 gives 15.1 px, and near 500 the
                    // speed is about 1 px. It drops under 1.15 only within about the last 2.4 px
                    // of a page.
                    dDY = (float)(Math.Cos(DY % (My.RowsHeigth * AppSettings.Default.RowCountScroll) / (My.RowsHeigth * AppSettings.Default.RowCountScroll) * Math.PI / 2)) * (4 * AppSettings.Default.RowCountScroll) + 1;
                }


                // End hold: sch counts up to ScrollWaitInterval with dDY 0. Then DY resets and the
                // layout switches if the other one has rows.
                if (DY >= ((worker.Count - (AppSettings.Default.RowCountScroll - worker.Count % AppSettings.Default.RowCountScroll)) * My.RowsHeigth) - 1)
                {
                    sch++;
                    dDY = 0;
                    if (sch >= AppSettings.Default.ScrollWaitInterval)
                    {
                        dDY = 0;
                        sch = 0;
                        DY = 0;
                        if (My.CurrentDetails == 0)
                        {
                            if (worker.Count > 0)
                            {
                                My.CurrentDetails = 1;
                            }
                        }
                        else
                        {
                            if (My.WorkerToStatesCount > 0)
                            {
                                My.CurrentDetails = 0;
                            }

                        }
                        DrawGrid(grafx.Graphics);

                        // Raises Paint, which rebuilds only when offline. Otherwise the next
                        // tick's MoveGrid shows the new layout.
                        Invalidate();
                    }
                }
                DY += dDY;
                return;
            }

            // With no states, the tick switches to specialists when any exist, redrawing their
            // table and the frame.
            if (StatesList.Count == 0)
            {
                if (My.CurrentDetails == 0)
                {
                    if (worker.Count > 0)
                    {
                        My.CurrentDetails = 1;
                        DrawMainGrid();
                        DrawGrid(grafx.Graphics);
                        MoveGrid(grafx.Graphics, 0);
                    }
                }
                else
                {
                    if (My.WorkerToStatesCount > 0)
                    {
                        My.CurrentDetails = 0;
                    }

                }
                return;
            }
            // The states table fits, so it holds for ScrollWaitInterval * (rows + 2) ticks: 50 and
            // 4 rows give 300 ticks, or 6 s. Here the layout toggles without checking the other
            // list.
            if (My.WorkerToStatesCount <= AppSettings.Default.RowCount)
            {
                sch++;
                dDY = 0;
                if (sch >= AppSettings.Default.ScrollWaitInterval * (My.WorkerToStatesCount + 2))
                {
                    dDY = 0;
                    sch = 0;
                    DY = 0;
                    if (My.CurrentDetails == 0)
                    {
                        My.CurrentDetails = 1;
                    }
                    else
                    {
                        My.CurrentDetails = 0;
                    }
                    //Читаем сотрудников
                    if (!offline)
                    {
                        timer1.Stop();
                        //Читаем сотрудников
                        LoadXML();

                        LoadXML2();

                        CreateGridContext();

                        DrawMainGrid1();

                        DrawMainGrid();
                        timer1.Start();
                    }
                    DrawGrid(grafx.Graphics);
                    MoveGrid(grafx.Graphics, 0);
                }
                return;
            }

            // Keeps DY inside the states scroll range, which is computed as for specialists from
            // the total row count.
            DY %= ((My.WorkerToStatesCount - (AppSettings.Default.RowCountScroll - My.WorkerToStatesCount % AppSettings.Default.RowCountScroll)) * My.RowsHeigth);

            // Adds tmpDY, the height of pages already passed, to the offset within the current
            // page.
            MoveGrid(grafx.Graphics, DY + tmpDY);

            if ((dDY < 1.15) && (DY < ((My.WorkerToStatesCount - (AppSettings.Default.RowCountScroll - My.WorkerToStatesCount % AppSettings.Default.RowCountScroll)) * My.RowsHeigth) - 1))
            {
                sch++;
                dDY = 0;
                // At the end of a pause gr moves on by RowCountScroll groups, DY is folded into
                // tmpDY, and the next page's ease starts at phase 0. Example with 12 states and
                // RowCountScroll 5: the first pause raises gr from 0 to 5, groups 0–4 scroll, the
                // next pause raises it to 10, groups 5–9 scroll, and at 15 the pass ends.
                if (sch == AppSettings.Default.ScrollWaitInterval)
                {
                    dDY = 2;

                    sch = 0;

                    gr += AppSettings.Default.RowCountScroll;

                    tmpDY += DY;

                    DY = 0;
                    if (!offline)
                    {
                        timer1.Stop();
                        //Читаем сотрудников
                        LoadXML2();

                        CreateGridContext();

                        DrawMainGrid1();

                        DrawMainGrid();

                        timer1.Start();
                    }
                }
            }
            else
            {
                // Here the page is the rows of the last RowCountScroll groups passed,
                // GetGroupsHeigth(gr - RowCountScroll, RowCountScroll) * RowsHeigth, so page
                // length follows group sizes. gr is at least RowCountScroll at this point, because
                // a pass starts with dDY 0 and the pause branch raises gr first.
                dDY = (float)(Math.Cos(DY % (GetGroupsHeigth(gr - AppSettings.Default.RowCountScroll, AppSettings.Default.RowCountScroll) * My.RowsHeigth) / (GetGroupsHeigth(gr - AppSettings.Default.RowCountScroll, AppSettings.Default.RowCountScroll) * My.RowsHeigth) * Math.PI / 2)) * (4 * AppSettings.Default.RowCountScroll) + 1;
            }
            // End of pass: gr and tmpDY reset, and the layout toggles when the other has rows. DY
            // was already zeroed by the pause.
            if (gr >= StatesList.Count)
            {
                dDY = 0;
                sch = 0;
                gr = 0;
                tmpDY = 0;
                if (My.CurrentDetails == 0)
                {
                    if (worker.Count > 0)
                    {
                        My.CurrentDetails = 1;
                    }
                }
                else
                {
                    if (My.WorkerToStatesCount > 0)
                    {
                        My.CurrentDetails = 0;
                    }

                }
                DrawGrid(grafx.Graphics);

                MoveGrid(grafx.Graphics, 0);
            }

            DY += dDY;
        }
        

        private void Form1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // The "s" key opens a Settings window with Show, which is non-modal, so the board
            // keeps running. RootWindow receives this form.
            if (e.KeyChar.ToString() == "s")
            {
                Settings SettingDialog = new Settings();
                SettingDialog.RootWindow(this);
                SettingDialog.Show();
            }
        }

        /// <summary>
        /// Runs every 10 s while started. It reloads both lists (states first), rebuilds the
        /// bitmaps and redraws, and resets sch so the no-data hold starts over. It does not render;
        /// the next MoveGrid or Render shows the result. A throw from drawing, such as a missing
        /// image, keeps offline set.
        /// </summary>
        private void OfflineTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                LoadXML2();

                LoadXML();

                CreateGridContext();

                DrawGrid(grafx.Graphics);

                DrawDays(grafx.Graphics);

                DrawMainGrid();

                DrawMainGrid1();

                sch = 0;

                // The loaders clear offline only when the server answered; until then the timer
                // keeps retrying.
                if (!offline)
                    offlinetimer.Stop();
            }
            catch
            {
                offline = true;
            }
        }

    }
}
