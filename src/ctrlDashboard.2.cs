/*
 * Shows gadget modules in side-by-side columns on a scrollable panel, lets the user drag them
 * between columns and rows, and saves the arrangement back to the dashboard configuration. The
 * saved layout, a list of columns of GadgetUnit, is turned into modules by LoadGadgets, and
 * SetGadgets wraps each module in a container and places it. The shared state is m_gadgetObjects,
 * a list of columns, each a top-to-bottom list of GadgetObj holding its container. A drag runs
 * DragEnter, which records the source, then DragOver, which auto-scrolls and works out a
 * MoveAction, then DragDrop, which applies it. Moves and deletes then drop empty columns, lay the
 * panel out again and save.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework.Dashboard.Types;
using PELDEBEX.Client.Framework.Dashboard.EventArgs;

namespace PELDEBEX.Client.Dashboard
{
    [ModuleAttribute("Dashboard.Modules.Dashboard")]
    public partial class ctrlDashboard : BaseUserControl
    {
        #region Fields

        private static readonly log4net.ILog m_logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const int HorizontalPadding = 20;
        private const int VerticalPadding = 20;
        /// <summary>
        /// Height in pixels of the bands at the top and bottom of the panel where a drag scrolls
        /// the panel.
        /// </summary>
        private const int AutoScrollRegion = 80;
        /// <summary>
        /// Zero, so scrolling starts on the second DragOver inside a band, because the first one
        /// only records the entry time.
        /// </summary>
        private const int AutoScrollDelay = 0;
        private const double AutoScrollPause = 0;

        /// <summary>
        /// Guards RefreshGadgets against re-entry: a call that arrives while a pass is running only
        /// sets m_isRefreshAgain, and one more pass runs after the current one ends.
        /// </summary>
        private bool m_isRefreshing = false;
        private bool m_isRefreshAgain = false;
        /// <summary>
        /// Panel client width at the last layout, compared in the Resize handler so that
        /// height-only resizes skip the layout pass.
        /// </summary>
        private int m_pnlMainWidth = 0;
        /// <summary>
        /// Column width from the last layout, reused by AddGadgets to place new containers and by
        /// GetMoveAction for hit testing.
        /// </summary>
        private int m_gadgetWidth = 0;
        /// <summary>
        /// True while drag points stay inside a scroll band, with m_tsEnterScrollRegion holding the
        /// time the band was entered.
        /// </summary>
        private bool m_ifEnterScrollRegion = false;

        private System.DateTime m_dateTimeLastScrollDown = System.DateTime.UtcNow;
        private System.DateTime m_dateTimeLastScrollUp = System.DateTime.UtcNow;

        /// <summary>
        /// Outer index is the column, inner index the row from the top, matching the Index(column,
        /// row) values that GetIndex returns.
        /// </summary>
        private List<List<GadgetObj>> m_gadgetObjects;
        /// <summary>
        /// Drag state: DragEnter sets the dragged object and its index, DragOver updates
        /// m_dragAction, and DragDrop applies it.
        /// </summary>
        private GadgetObj m_dragObj;
        private Index m_dragIndex;
        private MoveAction m_dragAction;
        private System.DateTime m_tsEnterScrollRegion;
        private bool m_isEditMode;

        #endregion

        #region Constructors

        public ctrlDashboard()
        {
            // Must run first so that m_pnlMain exists before InitControls and InitEvents use it.
            InitializeComponent();

            InitControls();
            InitEvents();
            RegisterHandlers();
        }

        #endregion

        #region Initialization

        private void InitControls()
        {
            m_gadgetObjects = new List<List<GadgetObj>>();

            m_pnlMain.AutoScrollMargin = new Size(0, 20);
            m_pnlMain.Margin = new Padding(0, 0, 0, 20);

            // Set while the gadget list is still empty, so the setter touches no containers;
            // SetGadgets later copies m_isEditMode onto each new container.
            IsEditMode = false;
            LoadGadgets(PELDEBEX.Client.Config.Dashboard.GadgetSelected);
        }

        private void InitEvents()
        {
            m_pnlMain.Resize += new EventHandler(m_pnlMain_Resize);
            m_pnlMain.DragEnter += new DragEventHandler(m_pnlMain_DragEnter);
            m_pnlMain.DragOver += new DragEventHandler(m_pnlMain_DragOver);
            m_pnlMain.DragLeave += new EventHandler(m_pnlMain_DragLeave);
            m_pnlMain.DragDrop += new DragEventHandler(m_pnlMain_DragDrop);
        }

        #endregion

        #region RegisterHandlers

        public override void RegisterHandlers()
        {
            base.RegisterHandlers();
            // Each handler casts its EventArgs to a specific type, so raising these keys with
            // another args type throws InvalidCastException.
            AddSupportedAction("Dashboard.SupportedKeys.AddGadgets", OnAddGadgets);
            AddSupportedAction("Dashboard.SupportedKeys.SwitchEditMode", OnSwitchEditMode);
        }

        private EventArgs OnAddGadgets(object key, object sender, EventArgs e)
        {
            AddGadgetsEventArgs args = (AddGadgetsEventArgs)e;
            AddGadgets(args.Names);
            return null;
        }

        private EventArgs OnSwitchEditMode(object key, object sender, EventArgs e)
        {
            SwitchEditModeEventArgs args = (SwitchEditModeEventArgs)e;
            IsEditMode = args.IsEdit;
            return null;
        }

        #endregion

        #region Gets

        /// <summary>
        /// Linear search by reference over every column and row; returns null when the container is
        /// not on the dashboard.
        /// </summary>
        private Index GetIndex(ctrlGadgetContainer ctrl)
        {
            for (int i = 0; i < m_gadgetObjects.Count; i++)
            {
                for (int j = 0; j < m_gadgetObjects[i].Count; j++)
                {
                    if (m_gadgetObjects[i][j].Container == ctrl)
                        return new Index(i, j);
                }
            }

            return null;
        }

        #endregion

        #region Refresh Position and Size.

        /// <summary>
        /// Recomputes the column width and stacks each column's containers top to bottom. It does
        /// not create or remove controls, and it only moves the existing ones.
        /// </summary>
        private void RefreshGadgets()
        {
            if (m_isRefreshing)
            {
                m_isRefreshAgain = true;
                return;
            }

            m_isRefreshing = true;

            SuspendLayout();
            try
            {
                m_pnlMainWidth = m_pnlMain.ClientSize.Width;
                // Width example: client width 1000 with 3 columns gives (1000 - 20 * 4) / 3 =
                // 306.67, truncated to 306. With no columns it is 1000 - 40 = 960.
                int width = m_gadgetObjects.Count == 0 ? m_pnlMain.ClientSize.Width - 2 * HorizontalPadding :
                    (int)((m_pnlMain.ClientSize.Width - HorizontalPadding * (m_gadgetObjects.Count + 1)) / (double)m_gadgetObjects.Count);
                m_gadgetWidth = width;
                // Scroll values are subtracted because child locations are in client coordinates,
                // which shift as the panel scrolls.
                Point pt = new Point(HorizontalPadding - m_pnlMain.HorizontalScroll.Value, VerticalPadding - m_pnlMain.VerticalScroll.Value);
                foreach (List<GadgetObj> col in m_gadgetObjects)
                {
                    foreach (GadgetObj obj in col)
                    {
                        obj.Container.Location = pt;
                        obj.Container.Width = width;
                        // The next container starts below this one's current height plus the
                        // padding, so taller gadgets push later ones down.
                        pt.Y = obj.Container.Location.Y + obj.Container.Height + VerticalPadding;
                    }

                    pt.X += width + HorizontalPadding;
                    // Each new column starts again at the top.
                    pt.Y = VerticalPadding - m_pnlMain.VerticalScroll.Value;
                }
            }
            finally
            {
                // Inside finally, so the flags are reset even when layout throws, and a pending
                // request triggers exactly one more pass.
                ResumeLayout();
                m_isRefreshing = false;
                
                if (m_isRefreshAgain)
                {
                    m_isRefreshAgain = false;
                    RefreshGadgets();
                }
            }
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift the indexes still to be visited.
        /// </summary>
        private void CleanEmptyColumns()
        {
            for (int i = m_gadgetObjects.Count - 1; i >= 0; i--)
            {
                if (m_gadgetObjects[i].Count == 0)
                    m_gadgetObjects.RemoveAt(i);
            }
        }

        #endregion

        #region LoadGadgets

        /// <summary>
        /// A unit whose module name is unknown or is "Empty" is skipped, but its column list is
        /// still added. A column whose units are all skipped therefore stays empty and still takes
        /// a width slot.
        /// </summary>
        private void LoadGadgets(List<List<GadgetUnit>> names)
        {
            try
            {
                List<List<GadgetObj>> gadgets = new List<List<GadgetObj>>();
                List<GadgetObj> col;
                foreach (List<GadgetUnit> units in names)
                {
                    col = new List<GadgetObj>();
                    gadgets.Add(col);

                    foreach (GadgetUnit unit in units)
                    {
                        ModuleInfo info = ModuleInfoCollection.InstanceOf()[unit.Name];
                        if (info == null || info.Name == "Empty")
                            continue;

                        IModule module = info.CreateModule();
                        // Saved settings are applied to the module before it is wrapped, and the
                        // same string is kept in GadgetObj so SaveGadgets can write it back.
                        if (unit.Config != null)
                            ((IGadgetControl)module).LoadConfig(unit.Config);
                        col.Add(new GadgetObj((IGadgetControl)module, unit.Config));
                    }
                }

                SetGadgets(gadgets);
            }
            catch (Exception e)
            {
                // On failure SetGadgets is never reached, so m_gadgetObjects keeps its previous
                // contents.
                m_logger.Error("Error in LoadGadgets: ", e);
            }
        }

        /// <summary>
        /// Replaces the whole dashboard. The given column lists are added by reference, so later
        /// moves and deletes change the caller's inner lists too.
        /// </summary>
        public void SetGadgets(List<List<GadgetObj>> gadgets)
        {
            SuspendLayout();
            try{
                m_pnlMain.Controls.Clear();
                m_gadgetObjects.Clear();
                m_gadgetObjects.AddRange(gadgets);

                m_pnlMainWidth = m_pnlMain.ClientSize.Width;
                int width = gadgets.Count == 0 ? m_pnlMain.ClientSize.Width - 2 * HorizontalPadding :
                    (int)((m_pnlMain.ClientSize.Width - HorizontalPadding * (gadgets.Count + 1)) / (double)gadgets.Count);
                m_gadgetWidth = width;

                // Returning inside try still runs the finally block, so ResumeLayout is always
                // paired with SuspendLayout.
                if (gadgets.Count == 0)
                    return;

                Point pt = new Point(HorizontalPadding - m_pnlMain.HorizontalScroll.Value, VerticalPadding - m_pnlMain.VerticalScroll.Value);
                ctrlGadgetContainer container;
                foreach (List<GadgetObj> col in gadgets)
                {
                    foreach (GadgetObj obj in col)
                    {
                        container = new ctrlGadgetContainer();
                        container.Location = pt;
                        container.Width = width;
                        container.SetGadget(obj.Gadget);
                        container.IsEditMode = m_isEditMode;
                        m_pnlMain.Controls.Add(container);

                        container.ConfigClicked += new EventHandler(container_ConfigClicked);
                        container.DeleteClicked += new EventHandler(container_DeleteClicked);
                        container.ConfigChanged += new ConfigChangedEventHandler(container_ConfigChanged);
                        container.HeightChanged += new HeightChangedEventHandler(container_HeightChanged);

                        // Linking the container back to its GadgetObj lets GetIndex, IsEditMode
                        // and RefreshGadgets reach it.
                        obj.Container = container;
                        pt.Y = container.Location.Y + container.Height + VerticalPadding;
                    }

                    pt.X += width + HorizontalPadding;
                    pt.Y = VerticalPadding - m_pnlMain.VerticalScroll.Value;
                }
            }
            catch (Exception e)
            {
                m_logger.Error("Error in SetGadgets: ", e);
            }
            finally
            {
                ResumeLayout();
            }
        }
        #endregion

        #region Drag & Drop

        /// <summary>
        /// Accepts only drags that carry a container and records where it currently sits, so
        /// DragOver can compute moves relative to that position.
        /// </summary>
        private void m_pnlMain_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ctrlGadgetContainer)))
            {
                ctrlGadgetContainer container = (ctrlGadgetContainer)e.Data.GetData(typeof(ctrlGadgetContainer));
                m_dragIndex = GetIndex(container);
                m_dragObj = m_gadgetObjects[m_dragIndex.Column][m_dragIndex.Row];
                e.Effect = DragDropEffects.Move;
            }
        }

        private void m_pnlMain_DragOver(object sender, DragEventArgs e)
        {
            // Foreign data, or a drag whose source index was never recorded, cannot be dropped.
            if (!e.Data.GetDataPresent(typeof(ctrlGadgetContainer)) || m_dragIndex == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Drag coordinates arrive in screen space; GetMoveAction and ScrollPanel work in panel
            // client coordinates.
            Point pt = m_pnlMain.PointToClient(new Point(e.X, e.Y));
            ScrollPanel(pt);
            m_dragAction = GetMoveAction(m_dragIndex, pt);
            // When the action is a no-op, the cursor shows no drop, and a drop would leave
            // MoveGadget with nothing to do.
            if (!m_dragAction.IfMoveColumn && !m_dragAction.IfNewColumn && !m_dragAction.IfMoveRow)
                e.Effect = DragDropEffects.None;
            else
                e.Effect = DragDropEffects.Move;

            Debug.WriteLine(string.Format("Action: IfNewColumn={0}, IfMoveColumn={1}, IfMoveRow={2}, Column={3}, Row={4}",
                m_dragAction.IfNewColumn, m_dragAction.IfMoveColumn, m_dragAction.IfMoveRow, m_dragAction.Column, m_dragAction.Row));
        }

        private void m_pnlMain_DragLeave(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Applies the action computed by the last DragOver rather than recomputing it from the
        /// drop point.
        /// </summary>
        private void m_pnlMain_DragDrop(object sender, DragEventArgs e)
        {
            MoveGadget(m_dragAction);
        }

        /// <summary>
        /// While the point is in the top band it scrolls up, and in the bottom band it scrolls
        /// down, each time by VerticalScroll.SmallChange, clamped to 0 and Maximum. Leaving both
        /// bands resets the entry flag.
        /// </summary>
        private void ScrollPanel(Point pt)
        {
            System.DateTime now = System.DateTime.UtcNow;
            if (pt.X >= 0 && pt.X <= m_pnlMain.ClientSize.Width && pt.Y <= AutoScrollRegion)
            {
                if (!m_ifEnterScrollRegion)
                {
                    m_ifEnterScrollRegion = true;
                    m_tsEnterScrollRegion = System.DateTime.UtcNow;
                }
                else
                {
                    System.TimeSpan ts = System.DateTime.UtcNow.Subtract(m_tsEnterScrollRegion);
                    if (ts.TotalMilliseconds >= AutoScrollDelay)
                    {
                        Point pos = m_pnlMain.AutoScrollPosition;
                        // AutoScrollPosition.Y is 0 at the top and negative when scrolled, so a
                        // non-zero value means there is room to scroll up.
                        if (pos.Y != 0)
                        {
                            System.TimeSpan ts2 = now.Subtract(m_dateTimeLastScrollUp);
                            if (ts2.TotalMilliseconds >= 0)
                            {
                                // Clamped at zero: with Value 5 and SmallChange 10 the new value
                                // is 0, not -5.
                                m_pnlMain.VerticalScroll.Value = m_pnlMain.VerticalScroll.Value - m_pnlMain.VerticalScroll.SmallChange >= 0 ? m_pnlMain.VerticalScroll.Value - m_pnlMain.VerticalScroll.SmallChange : 0;
                                m_dateTimeLastScrollUp = now;
                            }
                        }
                    }
                }
            }
            else if (pt.X >= 0 && pt.X <= m_pnlMain.ClientSize.Width && pt.Y >= m_pnlMain.ClientSize.Height - AutoScrollRegion)
            {
                if (!m_ifEnterScrollRegion)
                {
                    m_ifEnterScrollRegion = true;
                    m_tsEnterScrollRegion = System.DateTime.UtcNow;
                }
                else
                {
                    System.TimeSpan ts = System.DateTime.UtcNow.Subtract(m_tsEnterScrollRegion);
                    if (ts.TotalMilliseconds >= AutoScrollDelay)
                    {
                        Point pos = m_pnlMain.AutoScrollPosition;
                        // Example: client height 667 and Maximum 1500 give a limit of -833, so
                        // scrolling down continues while AutoScrollPosition.Y is above -833.
                        if (pos.Y > m_pnlMain.ClientSize.Height - m_pnlMain.VerticalScroll.Maximum)
                        {
                            System.TimeSpan ts2 = now.Subtract(m_dateTimeLastScrollDown);
                            if (ts2.TotalMilliseconds >= 0)
                            {
                                m_pnlMain.VerticalScroll.Value = m_pnlMain.VerticalScroll.Value + m_pnlMain.VerticalScroll.SmallChange <= m_pnlMain.VerticalScroll.Maximum ? m_pnlMain.VerticalScroll.Value + m_pnlMain.VerticalScroll.SmallChange : m_pnlMain.VerticalScroll.Maximum;
                                m_dateTimeLastScrollDown = now;
                            }
                        }
                    }
                }
            }
            else
            {
                m_ifEnterScrollRegion = false;
            }
        }

        /// <summary>
        /// Hit-tests the point against the column layout. With column width 306 and padding 20,
        /// column 0 has a gap at 0..20 and a body at 20..326, and column 1 has a gap at 326..346
        /// and a body at 346..652. A gap means a new column at that index, and another column's
        /// body means a move into it. A point right of the last column means a new column at the
        /// end. These X values ignore horizontal scroll.
        /// </summary>
        private MoveAction GetMoveAction(Index dragIndex, Point pt)
        {
            MoveAction ret = new MoveAction();
            int i = 0;
            for (; i < m_gadgetObjects.Count; i++)
            {
                int left = m_gadgetWidth * i + HorizontalPadding * i;
                int right = left + HorizontalPadding;

                // coordin X in the blank column
                if (pt.X >= left && pt.X <= right)
                {
                    ret.IfNewColumn = true;
                    ret.Column = i;
                    break;
                }

                // coordin X in a gadget column
                if (dragIndex.Column != i && pt.X >= right && pt.X <= right + m_gadgetWidth)
                {
                    ret.IfMoveColumn = true;
                    ret.Column = i;
                    break;
                }

                if (i == m_gadgetObjects.Count - 1)
                {
                    if (pt.X > right + m_gadgetWidth)
                    {
                        ret.IfNewColumn = true;
                        ret.Column = i + 1;
                        break;
                    }
                }
            }

            // A new column always holds just the dragged gadget at row 0. IfMoveRow is set so
            // DragOver treats the action as a real move.
            if (ret.IfNewColumn)
            {
                ret.IfMoveRow = true;
                ret.Row = 0;
            }
            else
            {
                // Over the source column's own body no column is chosen, so the row search runs in
                // the source column.
                int column = ret.IfMoveColumn ? ret.Column : dragIndex.Column;

                i = 0;
                for (; i < m_gadgetObjects[column].Count; i++)
                {
                    GadgetObj obj = m_gadgetObjects[column][i];
                    // Matches the padding gap above container i, placing the drop before row i. A
                    // point below the last container's bottom means append after it.
                    if (pt.Y <= obj.Container.Location.Y && pt.Y >= obj.Container.Location.Y - VerticalPadding)
                    {
                        ret.Row = i;
                        break;
                    }

                    if (i == m_gadgetObjects[column].Count - 1)
                    {
                        if (pt.Y > obj.Container.Location.Y + obj.Container.Height)
                        {
                            ret.Row = i + 1;
                            break;
                        }
                    }
                }

                // A row of -1 means the point lies over a gadget body rather than a gap, so no
                // move is possible.
                if (ret.Row == -1)
                {
                    ret.IfMoveColumn = false;
                    ret.IfMoveRow = false;
                }
                else
                {
                    if (ret.IfMoveColumn)
                        ret.IfMoveRow = true;
                    else
                        ret.IfMoveRow = ret.Row != -1 && dragIndex.Row != ret.Row && dragIndex.Row + 1 != ret.Row;
                }
            }

            return ret;
        }

        /// <summary>
        /// The branches are checked in priority order: new column, then another column, then a
        /// reorder. Afterwards empty columns are removed, the panel is laid out again and the new
        /// arrangement is saved.
        /// </summary>
        private void MoveGadget(MoveAction action)
        {
            List<GadgetObj> col;
            if (action.IfNewColumn)
            {
                m_gadgetObjects[m_dragIndex.Column].Remove(m_dragObj);
                col = new List<GadgetObj>();
                col.Add(m_dragObj);
                // The insert uses an index computed before removal, and an emptied source column
                // is dropped only afterwards by CleanEmptyColumns. Example: columns A and B,
                // dragging B's only gadget past the end inserts at 2, then the empty B is removed.
                m_gadgetObjects.Insert(action.Column, col);
            }
            else if (action.IfMoveColumn)
            {
                m_gadgetObjects[m_dragIndex.Column].Remove(m_dragObj);
                col = m_gadgetObjects[action.Column];
                col.Insert(action.Row, m_dragObj);
            }
            else if (action.IfMoveRow)
            {
                col = m_gadgetObjects[m_dragIndex.Column];
                col.Remove(m_dragObj);
                // Removal shifts lower rows up by one. Example: dragging row 1 to the gap above
                // row 4 inserts at 3, which is again just above the gadget that was at row 4.
                col.Insert(action.Row > m_dragIndex.Row ? action.Row - 1 : action.Row, m_dragObj);
            }
            else
                return;

            CleanEmptyColumns();
            RefreshGadgets();
            SaveGadgets();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting this pushes the flag to every current container, and containers created later
        /// copy it on creation.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return m_isEditMode;
            }
            set
            {
                m_isEditMode = value;
                foreach (List<GadgetObj> objs in m_gadgetObjects)
                {
                    foreach (GadgetObj obj in objs)
                        obj.Container.IsEditMode = value;
                }
            }
        }

        #endregion

        #region Controls in the UI.

        /// <summary>
        /// Deals new gadgets out round-robin, starting at column 0 on each call; with two columns,
        /// names a, b and c go to columns 0, 1 and 0. With no columns, the first gadget creates
        /// one, and i % 1 then keeps every later gadget in that column.
        /// </summary>
        private void AddGadgets(List<string> names)
        {
            SuspendLayout();
            try
            {
                int i = 0;
                foreach (string name in names)
                {
                    ModuleInfo info = ModuleInfoCollection.InstanceOf()[name];
                    // Unknown names are detected by comparing with ModuleInfo.Empty here, unlike
                    // the null and name check in LoadGadgets.
                    if(info == ModuleInfo.Empty)
                        continue;

                    IModule module = info.CreateModule();
                    List<GadgetObj> col;
                    if (m_gadgetObjects.Count == 0)
                    {
                        col = new List<GadgetObj>();
                        m_gadgetObjects.Add(col);
                    }
                    else
                    {
                        i = i % m_gadgetObjects.Count;
                        col = m_gadgetObjects[i];
                    }

                    ctrlGadgetContainer container = new ctrlGadgetContainer();
                    // Placed directly below the last container in its column using the last
                    // layout's column width; the RefreshGadgets call after the loop recalculates
                    // widths for any new column count.
                    container.Location = new Point(HorizontalPadding - m_pnlMain.HorizontalScroll.Value + (m_gadgetWidth + HorizontalPadding) * i,
                        col.Count == 0 ? VerticalPadding - m_pnlMain.VerticalScroll.Value : col[col.Count - 1].Container.Location.Y + col[col.Count - 1].Container.Height + VerticalPadding);
                    container.Width = m_gadgetWidth;
                    container.SetGadget((IGadgetControl)module);
                    container.IsEditMode = m_isEditMode;
                    m_pnlMain.Controls.Add(container);

                    container.ConfigClicked += new EventHandler(container_ConfigClicked);
                    container.DeleteClicked += new EventHandler(container_DeleteClicked);
                    container.ConfigChanged += new ConfigChangedEventHandler(container_ConfigChanged);
                    container.HeightChanged += new HeightChangedEventHandler(container_HeightChanged);

                    // Stored with no config, so SaveGadgets writes null for it until its container
                    // reports a ConfigChanged.
                    col.Add(new GadgetObj(container, (IGadgetControl)module, null));
                    i++;
                }
            }
            finally
            {
                ResumeLayout();
            }
            RefreshGadgets();
        }

        /// <summary>
        /// Converts the current layout back to module names and config strings, column by column,
        /// and replaces the stored selection in place before writing the configuration. Errors are
        /// logged, not thrown.
        /// </summary>
        private void SaveGadgets()
        {
            try
            {
                List<List<GadgetUnit>> gadgets = new List<List<GadgetUnit>>();

                List<GadgetUnit> col;
                foreach (List<GadgetObj> objs in m_gadgetObjects)
                {
                    col = new List<GadgetUnit>();
                    gadgets.Add(col);

                    foreach (GadgetObj obj in objs)
                    {
                        col.Add(new GadgetUnit(((IModule)obj.Gadget).ModuleInfo.Name, obj.GadgetConfig));
                    }
                }

                PELDEBEX.Client.Config.Dashboard.GadgetSelected.Clear();
                PELDEBEX.Client.Config.Dashboard.GadgetSelected.AddRange(gadgets);
                PELDEBEX.Client.Config.Dashboard.instanceOf().SaveConfig();
            }
            catch (Exception e)
            {
                m_logger.Error("Error in SaveGadgets:", e);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Only a width change affects column widths, so height-only resizes and empty dashboards
        /// skip the layout pass.
        /// </summary>
        void m_pnlMain_Resize(object sender, EventArgs e)
        {
            if (m_gadgetObjects.Count == 0)
                return;

            if (m_pnlMain.ClientSize.Width == m_pnlMainWidth)
                return;

            RefreshGadgets();
        }

        void container_ConfigClicked(object sender, EventArgs e)
        {
            ((ctrlGadgetContainer)sender).Gadget.OpenConfig();
        }

        /// <summary>
        /// The index must be found before the row is removed. The container is removed from the
        /// panel and disposed, then the layout is redone and saved.
        /// </summary>
        void container_DeleteClicked(object sender, EventArgs e)
        {
            Index index = GetIndex((ctrlGadgetContainer)sender);
            List<GadgetObj> col = m_gadgetObjects[index.Column];
            col.RemoveAt(index.Row);
            CleanEmptyColumns();
            m_pnlMain.Controls.Remove((ctrlGadgetContainer)sender);
            ((ctrlGadgetContainer)sender).Dispose();
            RefreshGadgets();
            SaveGadgets();
        }

        /// <summary>
        /// The sender is compared with each gadget, not with its container. The break only leaves
        /// the inner loop, so the outer loop still visits the remaining columns.
        /// </summary>
        void container_ConfigChanged(object sender, string config)
        {
            foreach (List<GadgetObj> objs in m_gadgetObjects)
            {
                foreach (GadgetObj obj in objs)
                {
                    if ((object)obj.Gadget == sender)
                    {
                        obj.GadgetConfig = config;
                        break;
                    }
                }
            }
            SaveGadgets();
        }

        /// <summary>
        /// Re-running the layout moves the containers below the resized one so the vertical padding
        /// between them stays the same.
        /// </summary>
        void container_HeightChanged(object sender, int height)
        {
            RefreshGadgets();
        }

        #endregion
    }
}
