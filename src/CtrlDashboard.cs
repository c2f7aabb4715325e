/*
 * A Windows Forms dashboard lays out gadget controls in columns inside a scrollable panel, lets
 * the user reorder them by drag and drop, and writes the layout back to the dashboard
 * configuration. The column-of-rows list _gadgets is the shared state. SetGadgets and LoadGadgets
 * wrap each gadget in a CtrlGadgetContainer, UpdateLayout positions the containers from the list,
 * the drag handlers turn the pointer position into a MoveAction, and Arrangement applies it before
 * UpdateGadgetConfig saves. DragEnter must run before DragOver and DragDrop, because it records
 * the dragged item and its origin.
 */
namespace PELDEBEX.Client.Dashboard
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using Microsoft.Extensions.Logging;
    using PELDEBEX.Client.Config;
    using PELDEBEX.Client.Framework;
    using PELDEBEX.Client.Framework.Attributes;
    using PELDEBEX.Client.Framework.Dashboard.EventArgs;
    using PELDEBEX.Client.Framework.Dashboard.Types;
    using PELDEBEX.Utils.Common;

    [Module("Dashboard.Modules.Dashboard")]
    public sealed class CtrlDashboard : BaseUserControl
    {
        #region Static Fields

        /// <summary>
        /// The logger is created for the type that declares this initializer, which is
        /// CtrlDashboard.
        /// </summary>
        private static readonly ILogger _logger = AppLogger.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        #endregion Static Fields
        #region Fields

        /// <summary> 排队更新中结果 </summary>
        private bool _bIsReUpdate;
        /// <summary> 正在更新中 </summary>
        private bool _bIsUpdateing;
        /// <summary>
        /// The outer list holds columns from left to right and each inner list holds rows from top
        /// to bottom. Layout, drag, delete and save all read it, and every entry needs its
        /// Container set before UpdateLayout or IsEditMode touches it.
        /// </summary>
        private List<List<GadgetObj>> _gadgets;
        /// <summary> 上次更新时窗体宽 </summary>
        private int _lastClientWidth;
        /// <summary> 上次更新时单个控件宽度 </summary>
        private int _lastGadgetWidth;
        /// <summary>
        /// The dragged entry, filled by OnBoardDragEnter and later removed and reinserted by
        /// Arrangement.
        /// </summary>
        private GadgetObj _moveObj;
        /// <summary>
        /// The column and row the dragged entry started from, used by GetMoveAction and
        /// Arrangement.
        /// </summary>
        private Index _moveOldIndex;
        /// <summary>
        /// The last result from OnBoardDragOver; DragDrop applies it without recomputing.
        /// </summary>
        private MoveAction _moveResult;
        /// <summary>
        /// True while the drag pointer stays inside the top or bottom 80-pixel auto-scroll band.
        /// </summary>
        private bool _overRange;
        /// <summary>
        /// The time the pointer entered the current auto-scroll band.
        /// </summary>
        private DateTime _overRangeBeginTime;
        /// <summary>
        /// The time of the last downward auto-scroll step.
        /// </summary>
        private DateTime _overRangeMoveDownTime;
        /// <summary>
        /// The time of the last upward auto-scroll step.
        /// </summary>
        private DateTime _overRangeMoveUpTime;
        /// <summary>
        /// Backing field for IsEditMode; new containers copy it when they are created.
        /// </summary>
        private bool _isEditMode;
        private System.ComponentModel.IContainer components;
        private XtraScrollableControl scrollableControl;

        #endregion Fields

        public CtrlDashboard()
        {
            // Both scroll-step timestamps start at construction, so the first elapsed-time checks
            // in CheckScrollArea are measured from here.
            this._overRangeMoveDownTime = DateTime.UtcNow;
            this._overRangeMoveUpTime = DateTime.UtcNow;
            // InitializeComponent must run first, because InitializeLocals and InitializeEvents
            // use scrollableControl, which it creates.
            this.InitializeComponent();
            this.InitializeLocals();
            this.InitializeEvents();
            this.RegisterHandlers();
        }

        #region Methods

        private void InitializeLocals()
        {
            this._gadgets = new List<List<GadgetObj>>();

            // The 20-pixel margin matches the 20-pixel gap used between gadgets, so the last row
            // keeps a gap below it when scrolled to the end.
            this.scrollableControl.AutoScrollMargin = new Size(0, 20);
            this.scrollableControl.Margin = new Padding(0, 0, 0, 20);

            // This must come after the list is created, because the setter walks _gadgets; the
            // list is still empty here, so only the field changes.
            this.IsEditMode = false;//不是编辑状态

            // Builds the initial board from the saved selection of columns and units.
            this.SetGadgets( PELDEBEX.Client.Config.Dashboard.GadgetSelected);
        }

        private void InitializeEvents()
        {
            this.scrollableControl.Resize += this.OnBoardResize;
            this.scrollableControl.DragEnter += this.OnBoardDragEnter;
            this.scrollableControl.DragOver += this.OnBoardDragOver;
            this.scrollableControl.DragLeave += this.OnBoardDragLeave;
            this.scrollableControl.DragDrop += this.OnBoardDragDrop;
        }

        /// <summary>
        /// 容户发生变化，注册相关事件处理函数
        /// </summary>
        public override void RegisterHandlers()
        {
            base.RegisterHandlers();

            // Routes the add-gadget action to AddGadget, which appends modules by name.
            this.AddSupportedAction( DashboardActionDefs.AddGadgetDefID, this.AddGadget, false );

            this.AddSupportedAction( DashboardActionDefs.SwitchEditModeDefID, this.OnSwitchEditModeClick, false );
        }

        private EventArgs AddGadget( object sender, object target, EventArgs e )
        {
            // The cast throws InvalidCastException if the action is raised with another EventArgs
            // type.
            AddGadgetsEventArgs eventArgs = (AddGadgetsEventArgs)e;
            this.LoadGadgets( eventArgs.Names );
            return null;
        }

        private EventArgs OnSwitchEditModeClick( object sender, object target, EventArgs e )
        {
            // Switching the mode updates every existing container through the IsEditMode setter.
            SwitchEditModeEventArgs eventArgs = (SwitchEditModeEventArgs)e;
            this.IsEditMode = eventArgs.IsEdit;
            return null;
        }

        /// <summary>
        /// Searches by reference, column by column. It returns null when the container is not part
        /// of this board.
        /// </summary>
        private Index GetIndex(CtrlGadgetContainer container)
        {
            for (int col = 0; col < this._gadgets.Count; col++)
            {
                for (int row = 0; row < this._gadgets[col].Count; row++)
                    if (this._gadgets[col][row].Container == container)
                        return new Index(col, row);
            }
            return null;
        }


        /// <summary>
        /// 计算重新布局
        /// </summary>
        private void UpdateLayout()
        {
            // A nested call made while a pass is running only sets _bIsReUpdate. The finally block
            // then runs one more full pass, so any number of nested requests collapse into a
            // single rerun.
            if (_bIsUpdateing)
            {
                _bIsReUpdate = true;
                return;
            }

            _bIsUpdateing = true;

            this.SuspendLayout();

            try
            {
                _lastClientWidth = this.scrollableControl.ClientSize.Width;

                // There are 20-pixel gaps at both edges and between columns. For example, a width
                // of 1000 with 3 columns gives (1000 - 80) / 3 = 306.67, truncated to 306. With no
                // columns the value is width - 40.
                int gadgetWidth = this._gadgets.Count == 0 ? this.scrollableControl.ClientSize.Width - 40 : (int)((this.scrollableControl.ClientSize.Width - 20 * (this._gadgets.Count + 1)) / (double)this._gadgets.Count);
                // GetMoveAction and LoadGadgets reuse this width for hit-testing and for placing
                // new containers.
                this._lastGadgetWidth = gadgetWidth;

                //根据当前的位置布局
                Point location = new Point(20 - this.scrollableControl.HorizontalScroll.Value, 20 - this.scrollableControl.VerticalScroll.Value);
                // Positions subtract the scroll offsets because child locations are relative to
                // the visible area, not to the scrolled content.
                foreach (List<GadgetObj> gadgets in this._gadgets)
                {
                    foreach (GadgetObj gadget in gadgets)
                    {
                        gadget.Container.Location = location;
                        gadget.Container.Width = gadgetWidth;

                        // The next row starts 20 pixels below this container, using its height
                        // after the width was applied.
                        location.Y = gadget.Container.Location.Y + gadget.Container.Height + 20;
                    }

                    location.X += (gadgetWidth + 20);
                    // Each column restarts at the top, again corrected for the vertical scroll.
                    location.Y = 20 - this.scrollableControl.VerticalScroll.Value;
                }
            }
            finally
            {
                this.ResumeLayout();

                _bIsUpdateing = false;

                // Runs the pass that was requested while this one was busy.
                if (_bIsReUpdate)
                {
                    _bIsReUpdate = false;
                    this.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// 去除列表中的空列
        /// </summary>
        private void RemoveEmptyColumn()
        {
            // Walks backwards so that RemoveAt does not shift columns that are still to be
            // checked.
            for (int i = this._gadgets.Count - 1; i >= 0; i--)
            {
                if (this._gadgets[i].Count != 0)
                    continue;

                this._gadgets.RemoveAt( i );
            }
        }

        /// <summary>
        /// Turns saved units into gadgets. Each name is looked up in ModuleInfoCollection, unknown
        /// names are skipped, a module is created, and its saved config is applied before the
        /// GadgetObj overload builds the containers. A column whose units are all skipped stays as
        /// an empty list. On any exception, such as a module that does not implement
        /// IGadgetControl, the error is logged and the board is left as it was.
        /// </summary>
        private void SetGadgets(List<List<GadgetUnit>> gadgets)
        {
            try
            {
                List<List<GadgetObj>> ret = new List<List<GadgetObj>>();
                foreach (List<GadgetUnit> col in gadgets)
                {
                    List<GadgetObj> c = new List<GadgetObj>();
                    ret.Add( c );

                    foreach (GadgetUnit unit in col)
                    {
                        ModuleInfo mi = ModuleInfoCollection.InstanceOf()[unit.Name];

                        // The module named Dashboard.Gadgets.Security is never placed, even when
                        // it appears in the saved layout.
                        if (mi != null && mi.Name != "Dashboard.Gadgets.Security")
                        {
                            IModule module = mi.CreateModule();

                            if (unit.Config != null)
                            {
                                ((IGadgetControl)module).LoadConfig( unit.Config );
                            }

                            c.Add( new GadgetObj( (IGadgetControl)module, unit.Config ) );
                        }
                    }
                }

                // Resolves to the List<List<GadgetObj>> overload. The new lists are separate from
                // GadgetSelected, so a later UpdateGadgetConfig can clear GadgetSelected without
                // touching the board.
                this.SetGadgets( ret );
            }
            catch(System.Exception ex)
            {
                _logger.LogError(ex, "Failed to import gadgets");
            }
        }

        /// <summary>
        /// Replaces the whole board. It removes all child controls, adopts the given inner lists by
        /// reference, and creates, wires and stacks a container for each entry, using the same
        /// width formula as UpdateLayout.
        /// </summary>
        public void SetGadgets(List<List<GadgetObj>> gadgets)
        {
            this.SuspendLayout();

            try
            {
                this.scrollableControl.Controls.Clear();
                this._gadgets.Clear();
                this._gadgets.AddRange(gadgets);

                _lastClientWidth = this.scrollableControl.ClientSize.Width;

                int gadgetWidth = gadgets.Count == 0 ? this.scrollableControl.ClientSize.Width - 40 : (int)((this.scrollableControl.ClientSize.Width - 20 * (gadgets.Count + 1)) / (double)gadgets.Count);
                _lastGadgetWidth = gadgetWidth;

                // Returning inside the try block still runs the finally block, so the layout is
                // resumed even for an empty board.
                if (gadgets.Count == 0)
                {
                    return;
                }
                //创建控件
                Point location = new Point(20 - this.scrollableControl.HorizontalScroll.Value, 20 - this.scrollableControl.VerticalScroll.Value);
                foreach (List<GadgetObj> gs in gadgets)
                {
                    foreach (GadgetObj g in gs)
                    {
                        CtrlGadgetContainer container = new CtrlGadgetContainer();

                        container.Location = location;
                        container.Width = gadgetWidth;
                        container.SetGadget(g.Gadget);
                        // New containers take the current edit mode, because the IsEditMode setter
                        // only reaches containers that already exist.
                        container.IsEditMode = this._isEditMode;

                        this.scrollableControl.Controls.Add( container );

                        container.ConfigClicked += this.OnGadgetConfigClicked;
                        container.DeleteClicked += this.OnGadgetDeleteClicked;
                        container.ConfigChanged += this.OnGadgetConfigChanged;
                        container.HeightChanged += this.OnGadgetHeightChanged;

                        // Linking the container back lets GetIndex, UpdateLayout and IsEditMode
                        // find it later.
                        g.Container = container;

                        location.Y = container.Location.Y + container.Height + 20;
                    }

                    location.X += (gadgetWidth + 20);
                    location.Y = 20 - this.scrollableControl.VerticalScroll.Value;
                }
            }
            catch (System.Exception ex)
            {
                // Containers created before the failure stay on the board.
                _logger.LogError(ex, "Gadget initialization failed");
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// 拖拽事件，鼠标进入区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBoardDragEnter(object sender, DragEventArgs e)
        {
            // Only drags that carry a CtrlGadgetContainer are handled; any other data is ignored.
            if (!e.Data.GetDataPresent( typeof(CtrlGadgetContainer) ))
                return;

            CtrlGadgetContainer container = (CtrlGadgetContainer)e.Data.GetData( typeof(CtrlGadgetContainer) );
            // The origin is captured once on entry, and DragOver and DragDrop rely on it.
            _moveOldIndex = this.GetIndex( container );
            _moveObj = this._gadgets[_moveOldIndex.Column][_moveOldIndex.Row];

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// 拖拽事件，鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBoardDragOver(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent( typeof(CtrlGadgetContainer) ))
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // e.X and e.Y are in screen coordinates, while the hit tests work in the panel's
            // client coordinates.
            Point clientPoint = this.scrollableControl.PointToClient( new Point(e.X, e.Y) ); 

            // Auto-scrolls before hit-testing, so that holding the pointer near an edge keeps
            // scrolling.
            this.CheckScrollArea(clientPoint);

            // Stored because DragDrop only applies this last computed result.
            _moveResult = this.GetMoveAction(_moveOldIndex, clientPoint);

            // When no target is found the effect is set to None. Windows Forms does not raise
            // DragDrop for a drop with effect None, so no rearrangement happens.
            if (!_moveResult.IfMoveColumn && !_moveResult.IfNewColumn && !_moveResult.IfMoveRow)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Move;
        }

        private void OnBoardDragLeave(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// 拖拽事件，释放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBoardDragDrop(object sender, DragEventArgs e)
        {
            // Applies the move action computed by the most recent DragOver.
            this.Arrangement( _moveResult );
        }

        /// <summary>
        /// 上下鼠标拖动滚动条滚动
        /// </summary>
        /// <param name="p"></param>
        private void CheckScrollArea(Point p)
        {
            // Scrolls by one SmallChange step while the pointer stays within 80 pixels of the top
            // or bottom edge and inside the panel's width. The first event in a band only starts
            // the timer. Both time thresholds are zero, so each later DragOver event in the band
            // can take one step.
            DateTime currentTime = DateTime.UtcNow;

            if (p.X >= 0 && p.X <= this.scrollableControl.ClientSize.Width && p.Y <= 80)
            {
                if (!this._overRange)
                {
                    this._overRange = true;
                    this._overRangeBeginTime = DateTime.UtcNow;
                }
                else
                {
                    TimeSpan overRangeTime = DateTime.UtcNow.Subtract(this._overRangeBeginTime);

                    // AutoScrollPosition.Y is the negative scroll offset, so any nonzero value
                    // means the view is not yet at the top.
                    if (overRangeTime.TotalMilliseconds >= 0 && this.scrollableControl.AutoScrollPosition.Y != 0)
                    {
                        TimeSpan sinceLastScroll = currentTime.Subtract(this._overRangeMoveUpTime);

                        if (sinceLastScroll.TotalMilliseconds >= 0)
                        {
                            // Clamps the new value at 0 so the scrollbar never receives a negative
                            // value.
                            this.scrollableControl.VerticalScroll.Value = this.scrollableControl.VerticalScroll.Value - this.scrollableControl.VerticalScroll.SmallChange >= 0 ? this.scrollableControl.VerticalScroll.Value - this.scrollableControl.VerticalScroll.SmallChange : 0;
                            this._overRangeMoveUpTime = currentTime;
                        }
                    }
                }
            }
            else if (p.X >= 0 && p.X <= this.scrollableControl.ClientSize.Width && p.Y >= this.scrollableControl.ClientSize.Height - 80)
            {
                if (!this._overRange)
                {
                    this._overRange = true;
                    this._overRangeBeginTime = DateTime.UtcNow;
                }
                else
                {
                    TimeSpan overRangeTime = DateTime.UtcNow.Subtract(this._overRangeBeginTime);
                    // With offset o, this reads -o > height - Maximum, so it holds only while o <
                    // Maximum - height, that is, before the view reaches the bottom.
                    if (overRangeTime.TotalMilliseconds >= 0 && this.scrollableControl.AutoScrollPosition.Y > this.scrollableControl.ClientSize.Height - this.scrollableControl.VerticalScroll.Maximum)
                    {
                        TimeSpan sinceLastScroll = currentTime.Subtract( this._overRangeMoveDownTime );
                        if (sinceLastScroll.TotalMilliseconds >= 0)
                        {
                            // Clamps the new value at Maximum.
                            this.scrollableControl.VerticalScroll.Value = this.scrollableControl.VerticalScroll.Value + this.scrollableControl.VerticalScroll.SmallChange <= this.scrollableControl.VerticalScroll.Maximum ? this.scrollableControl.VerticalScroll.Value + this.scrollableControl.VerticalScroll.SmallChange : this.scrollableControl.VerticalScroll.Maximum;
                            this._overRangeMoveDownTime = currentTime;
                        }
                    }
                }
            }
            else
            {
                // Leaving both bands resets the timer, so re-entering a band starts with a
                // non-scrolling event again.
                this._overRange = false;
            }
        }

        /// <summary>
        /// 移动布局
        /// </summary>
        /// <param name="oldIndex"></param>
        /// <param name="newPoint"></param>
        private MoveAction GetMoveAction(Index oldIndex, Point newPoint)
        {
            // Each result starts with Column and Row at -1 and all flags false, meaning no action.
            MoveAction moveAction = new MoveAction();
            // A quarter of the gadget width on each side of a column gap counts as the new-column
            // zone.
            double overRate = 0.25;//移动范围

            for (int index = 0; index < this._gadgets.Count; index++)
            {
                // start and end bound the 20-pixel gap to the left of column index. For example,
                // with a width of 300, column 1 gives start 320, end 340, a new-column zone of 245
                // to 415, and a move-into zone of 415 to 565.
                int start = _lastGadgetWidth * index + 20 * index;
                int end = start + 20;

                if (newPoint.X >= start - _lastGadgetWidth * overRate && newPoint.X <= end + _lastGadgetWidth * overRate)
                {
                    moveAction.IfNewColumn = true;
                    moveAction.Column = index;
                    break;
                }
                else if (oldIndex.Column != index && newPoint.X >= end + _lastGadgetWidth * overRate && newPoint.X <= end + _lastGadgetWidth * (1 - overRate))
                {
                    moveAction.IfMoveColumn = true;
                    moveAction.Column = index;
                    break;
                }

                //计算最后边 因为上面最后的条件是不包含的
                if (index == this._gadgets.Count - 1 && newPoint.X > end + _lastGadgetWidth * (1 - overRate))
                {
                    moveAction.IfNewColumn = true;
                    moveAction.Column = index + 1;
                    break;
                }
            }
            if (moveAction.IfNewColumn)
            {
                // A new column has one entry, so its row is always 0.
                moveAction.IfMoveRow = true;
                moveAction.Row = 0;
            }
            else
            {
                // The row search runs in the target column, or in the origin column when no column
                // action was found.
                int column = moveAction.IfMoveColumn ? moveAction.Column : oldIndex.Column;

                for (int row = 0; row < this._gadgets[column].Count; row++)
                {
                    GadgetObj newObj = this._gadgets[column][row];

                    //到达某个控件的上方
                    if (newPoint.Y <= newObj.Container.Location.Y && newPoint.Y >= newObj.Container.Location.Y - 20)
                    {
                        moveAction.Row = row;
                        break;
                    }

                    //拖动到最后
                    if (row == this._gadgets[column].Count - 1 && newPoint.Y > newObj.Container.Location.Y + newObj.Container.Height)
                    {
                        moveAction.Row = row + 1;
                        break;
                    }
                }

                // A pointer over a container body, rather than a gap, finds no row, which cancels
                // the whole action.
                if (moveAction.Row == -1)
                {
                    moveAction.IfMoveColumn = false;
                    moveAction.IfMoveRow = false;
                }
                else if (moveAction.IfMoveColumn)
                {
                    moveAction.IfMoveRow = true;
                }
                else
                {
                    // The gaps directly above and below the dragged entry would leave the order
                    // unchanged. For example, from row 2, the targets 2 and 3 are both ignored.
                    moveAction.IfMoveRow = (moveAction.Row != -1 && oldIndex.Row != moveAction.Row &&
                                            !(oldIndex.Row + 1 == moveAction.Row));
                }
            }

            return moveAction;
        }

        /// <summary>
        /// 移动布局
        /// </summary>
        /// <param name="moveAction"></param>
        private void Arrangement(MoveAction moveAction)
        {
            // Applies the move action to _gadgets, then removes empty columns, lays out again and
            // saves. An action with no flag set changes nothing and saves nothing.
            if (moveAction.IfNewColumn)
            {
                // Removing the item does not change the column count, so moveAction.Column,
                // computed on the old layout, is still the right insert position. A column left
                // empty here is dropped by RemoveEmptyColumn.
                this._gadgets[_moveOldIndex.Column].Remove( _moveObj );
                List<GadgetObj> newColumn = new List<GadgetObj>();
                newColumn.Add( _moveObj );
                this._gadgets.Insert( moveAction.Column, newColumn );
            }
            else if (moveAction.IfMoveColumn)
            {
                this._gadgets[_moveOldIndex.Column].Remove( _moveObj );
                // The target column differs from the origin, so the removal does not shift the
                // target row.
                this._gadgets[moveAction.Column].Insert( moveAction.Row, _moveObj );
            }
            else if (moveAction.IfMoveRow)
            {
                List<GadgetObj> column = this._gadgets[_moveOldIndex.Column];
                column.Remove( _moveObj );
                // After removal, later rows move up by one. For example, for [A,B,C,D] with A
                // dropped above D (row 3), A is removed and inserted at 2, giving [B,C,A,D].
                column.Insert( moveAction.Row > _moveOldIndex.Row ? moveAction.Row - 1 : moveAction.Row, _moveObj );
            }
            else
            {
                return;
            }

            this.RemoveEmptyColumn();
            this.UpdateLayout();

            //更新配置
            this.UpdateGadgetConfig();
        }

        /// <summary>
        /// 是否显示编辑状态
        /// </summary>
        public bool IsEditMode
        {
            get { return this._isEditMode; }
            set
            {
                // The value is pushed to every existing container, so each entry must already have
                // its Container set.
                this._isEditMode = value;
                //所有仪表
                foreach (List<GadgetObj> gadgets in this._gadgets)
                {
                    foreach (GadgetObj gadget in gadgets)
                    {
                        gadget.Container.IsEditMode = value;
                    }
                }
            }
        }

        /// <summary>
        /// 加载仪表
        /// </summary>
        /// <param name="moduleNames">匹配名称</param>
        private void LoadGadgets(List<string> moduleNames)
        {
            // Appends gadgets by module name. Names that resolve to ModuleInfo.Empty are skipped.
            // The new gadgets are spread over the existing columns from column 0, for example 0,
            // 1, 2, 0 for four names on three columns. On an empty board every name goes into a
            // single new column.
            this.SuspendLayout();

            try
            {
                int count = 0;

                foreach (string moduleName in moduleNames)
                {
                    ModuleInfo moduleInfo = ModuleInfoCollection.InstanceOf()[moduleName];

                    if (moduleInfo == ModuleInfo.Empty)
                        continue;

                    IModule module = moduleInfo.CreateModule();

                    List<GadgetObj> gadgets;
                    if (this._gadgets.Count == 0)
                    {
                        gadgets = new List<GadgetObj>();
                        this._gadgets.Add( gadgets );
                    }
                    else
                    {
                        // On an empty board the first name creates one column, so from then on
                        // count % 1 keeps every later name in column 0.
                        count = count % this._gadgets.Count;
                        gadgets = this._gadgets[count];
                    }

                    CtrlGadgetContainer container = new CtrlGadgetContainer();
                    // X follows the column index. Y sits 20 pixels below the last container in
                    // that column, or at the top when the column is empty. UpdateLayout then
                    // repositions everything.
                    container.Location = new Point(20 - this.scrollableControl.HorizontalScroll.Value + (this._lastGadgetWidth + 20) * count, gadgets.Count == 0 ? 20 - this.scrollableControl.VerticalScroll.Value : gadgets[gadgets.Count - 1].Container.Location.Y + gadgets[gadgets.Count - 1].Container.Height + 20);
                    container.Width = this._lastGadgetWidth;
                    container.SetGadget( (IGadgetControl)module );
                    container.IsEditMode = this._isEditMode;

                    this.scrollableControl.Controls.Add( container );

                    container.ConfigClicked += this.OnGadgetConfigClicked;
                    container.DeleteClicked += this.OnGadgetDeleteClicked;
                    container.ConfigChanged += this.OnGadgetConfigChanged;
                    container.HeightChanged += this.OnGadgetHeightChanged;

                    gadgets.Add( new GadgetObj( container, (IGadgetControl)module, null ) );

                    count++;
                }
            }
            finally
            {
                this.ResumeLayout();
            }

            // Nothing is saved here. The configuration is written on the next move, delete or
            // config change.
            this.UpdateLayout();
        }

        /// <summary>
        /// 更新配置
        /// </summary>
        private void UpdateGadgetConfig()
        {
            try
            {
                // Rebuilds the saved form from the current order. Each entry becomes a unit
                // holding its module name and its last known config text.
                List<List<GadgetUnit>> cols = new List<List<GadgetUnit>>();
                foreach (List<GadgetObj> column in this._gadgets)
                {
                    List<GadgetUnit> col = new List<GadgetUnit>();
                    cols.Add( col );

                    foreach (GadgetObj gadget in column)
                    {
                        col.Add( new GadgetUnit( gadget.Gadget.ModuleInfo.Name, gadget.GadgetConfig ) );
                    }
                }

                // The static selection is replaced in place and then written out. A failure at any
                // step is logged and not rethrown.
                PELDEBEX.Client.Config.Dashboard.GadgetSelected.Clear();
                PELDEBEX.Client.Config.Dashboard.GadgetSelected.AddRange( cols );
                PELDEBEX.Client.Config.Dashboard.InstanceOf().SaveConfig();
            }
            catch (System.Exception ex)
            {
                _logger.LogError(ex, "Failed to update gadget configuration");
            }
        }

        /// <summary>
        /// 窗体大小发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBoardResize(object sender, System.EventArgs e)
        {
            // Gadget widths depend only on the client width, so resizes of the height alone do not
            // trigger a layout pass.
            if (this._gadgets.Count == 0)
                return;

            if (this.scrollableControl.ClientSize.Width == _lastClientWidth)
                return;

            this.UpdateLayout();
        }

        /// <summary>
        /// 配置按钮点击，打开配置窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGadgetConfigClicked(object sender, System.EventArgs e)
        {
            ((CtrlGadgetContainer)sender).Gadget.OpenConfig();
        }

        /// <summary>
        /// 删除按钮点击，从布局中清除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGadgetDeleteClicked(object sender, System.EventArgs e)
        {
            // The container is located by reference to find its column and row.
            Index index = this.GetIndex( (CtrlGadgetContainer)sender );
            this._gadgets[index.Column].RemoveAt( index.Row );
            // Removes the column if this was its last gadget, so the remaining columns widen on
            // the next layout.
            this.RemoveEmptyColumn();

            // The container is detached from the panel and disposed before the layout pass, so it
            // takes no part in positioning.
            this.scrollableControl.Controls.Remove((CtrlGadgetContainer)sender);
            ((CtrlGadgetContainer)sender).Dispose();

            this.UpdateLayout();

            //更新配置
            this.UpdateGadgetConfig();
        }

        /// <summary>
        /// 配置发生变化，更新配置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGadgetConfigChanged(object sender, string e)
        {
            // Matches on the gadget itself, not its container. break only leaves the inner loop,
            // so the remaining columns are still scanned.
            foreach (List<GadgetObj> column in this._gadgets)
            {
                foreach (GadgetObj gadget in column)
                {
                    if (gadget.Gadget == sender)
                    {
                        // Stores the new config text on the entry, so the save below writes it.
                        gadget.GadgetConfig = e;
                        break;
                    }
                }
            }

            this.UpdateGadgetConfig();
        }

        /// <summary>
        /// 高度发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGadgetHeightChanged(object sender, int e)
        {
            // Any height change moves the containers below it, so the whole board is laid out
            // again.
            this.UpdateLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.scrollableControl = new XtraScrollableControl();
            this.SuspendLayout();
            this.scrollableControl.AllowDrop = true;
            this.scrollableControl.Dock = DockStyle.Fill;
            this.scrollableControl.Location = new Point(0, 0);
            this.scrollableControl.Name = "scBoard";
            this.scrollableControl.Size = new Size(1000, 667);
            this.scrollableControl.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.scrollableControl);
            this.Name = "CtrlDashboard";
            this.Size = new Size(1000, 667);
            this.ResumeLayout(false);
        }

        #endregion Methods
    }

    /// <summary>
    /// 仪表数据
    /// </summary>
    public class GadgetObj
    {
        /// <summary>
        /// Left null by the two-argument constructor until SetGadgets creates a container and
        /// assigns it.
        /// </summary>
        private CtrlGadgetContainer container;
        private readonly IGadgetControl gadget;
        private string gadgetConfig;

        /// <summary>
        /// 容器
        /// </summary>
        public CtrlGadgetContainer Container
        {
            get { return this.container; }
            set { this.container = value; }
        }

        /// <summary>
        /// 仪表
        /// </summary>
        public IGadgetControl Gadget
        {
            get { return this.gadget; }
        }

        /// <summary>
        /// 配置
        /// </summary>
        public string GadgetConfig
        {
            get { return this.gadgetConfig; }
            set { this.gadgetConfig = value; }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="gadget">仪表</param>
        /// <param name="gadgetConfig">仪表配置</param>
        public GadgetObj(IGadgetControl gadget, string gadgetConfig)
            : this( null, gadget, gadgetConfig )
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="container">仪表容器</param>
        /// <param name="gadget">仪表</param>
        /// <param name="gadgetConfig">仪表配置</param>
        public GadgetObj(CtrlGadgetContainer container, IGadgetControl gadget, string gadgetConfig)
        {
            this.Container = container;
            this.gadget = gadget;
            this.GadgetConfig = gadgetConfig;
        }
    }

    /// <summary>
    /// 索引
    /// </summary>
    public class Index
    {
        /// <summary>
        /// Column and row positions within _gadgets, as returned by GetIndex.
        /// </summary>
        public int Column;
        public int Row;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="col">列</param>
        /// <param name="row">行</param>
        public Index(int col, int row)
        {
            this.Column = col;
            this.Row = row;
        }
    }

    /// <summary>
    /// 布局动作
    /// </summary>
    public class MoveAction
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public MoveAction()
        {
            // The -1 defaults mean "no target"; GetMoveAction tests Row == -1 to cancel a move.
            this.IfNewColumn = false;
            this.IfMoveColumn = false;
            this.IfMoveRow = false;
            this.Column = -1;
            this.Row = -1;
        }
        /// <summary>
        /// 移动新的一行
        /// </summary>
        public bool IfNewColumn { get; set; }
        /// <summary>
        /// 移动列
        /// </summary>
        public bool IfMoveColumn { get; set; }
        /// <summary>
        /// 移动行
        /// </summary>
        public bool IfMoveRow { get; set; }
        /// <summary>
        /// 列
        /// </summary>
        public int Column { get; set; }
        /// <summary>
        /// 行
        /// </summary>
        public int Row { get; set; }
    }
}
