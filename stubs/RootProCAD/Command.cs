// Stands in for the host CAD: commands, their parameter items and the input a person gives through the command bar.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD.Command
{
    /// <summary>A macro command: a menu entry that calls back into an add-in.</summary>
    public delegate void MacroCommandCallback();

    /// <summary>What the host does after ParameterChanged, as the handler sets it.</summary>
    public enum CommandState
    {
        /// <summary>Ask for the next input in group order not given yet in this run; when all are given, ask the item just given again.</summary>
        CommandRunning = 0,
        /// <summary>Stay in the command and ask the item just given again.</summary>
        TemporaryParameter,
        /// <summary>End the command.</summary>
        CommandFinished,
        /// <summary>Abort the command.</summary>
        Cancel
    }

    /// <summary>Which shapes a shape item accepts; no flag set accepts every shape.</summary>
    [Flags]
    public enum ShapeTypeFilters
    {
        OpenLine = 1,
        CloseLine = 2,
        Text = 4
    }

    public enum ParameterValueSaveMode
    {
        DontSave,
        LocalMemory,
        FullySave
    }

    public enum ParameterItemType
    {
        ShapeItem,
        ListItem,
        DoubleRangeItem,
        ScreenPointItem,
        LengthItem,
        ScreenPointListItem,
        ParameterItemText
    }

    public class CommandBeginEventArgs : EventArgs
    {
    }

    public delegate void CommandBeginEventHandler(object sender, CommandBeginEventArgs e);

    public class CommandParameterChangedEventArgs : EventArgs
    {
        public CommandParameterChangedEventArgs(int parameterID)
        {
            ParameterID = parameterID;
            CommandState = CommandState.CommandRunning;
        }

        public int ParameterID { get; }

        public CommandState CommandState { get; set; }
    }

    public delegate void CommandParameterChangedEventHandler(object sender, CommandParameterChangedEventArgs e);

    public class CommandMouseMoveEventArgs : EventArgs
    {
    }

    public delegate void CommandMouseMoveEventHandler(object sender, CommandMouseMoveEventArgs e);

    public class CommandParameterGroupCurrentIndexChangedEventArgs : EventArgs
    {
        public CommandParameterGroupCurrentIndexChangedEventArgs(CommandParameterGroup parameterGroup, int oldIndex, int newIndex)
        {
            ParameterGroup = parameterGroup;
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public CommandParameterGroup ParameterGroup { get; }

        public int OldIndex { get; }

        public int NewIndex { get; }
    }

    public delegate void CommandParameterGroupCurrentIndexChangedEventHandler(object sender, CommandParameterGroupCurrentIndexChangedEventArgs e);

    /// <summary>The host's commands and macro commands. One command runs at a time.</summary>
    public class CommandManager
    {
        private readonly DocumentCollection documents;
        private readonly List<Command> commands = new List<Command>();
        private readonly List<MacroCommand> macroCommands = new List<MacroCommand>();

        internal CommandManager(DocumentCollection documents)
        {
            this.documents = documents;
        }

        /// <summary>Raised when the running command, its prompt or its rubber bands change.</summary>
        internal event EventHandler Changed;

        /// <summary>Raised when a macro command is added or removed.</summary>
        internal event EventHandler MacroCommandsChanged;

        public Command CurrentCommand { get; private set; }

        internal DocumentCollection Documents
        {
            get { return documents; }
        }

        internal IList<MacroCommand> MacroCommands
        {
            get { return macroCommands.AsReadOnly(); }
        }

        public Command AddCommand(string uniqueName, string caption)
        {
            if (FindCommand(uniqueName) != null)
                throw new ArgumentException("A command with this name exists already: " + uniqueName);
            Command command = new Command(this, uniqueName, caption);
            commands.Add(command);
            return command;
        }

        public void RemoveCommand(string uniqueName)
        {
            Command command = FindCommand(uniqueName);
            if (command == null)
                return;
            if (command == CurrentCommand)
                CancelCurrentCommand();
            commands.Remove(command);
        }

        /// <summary>Starts a command; a command that is running is cancelled first.</summary>
        public void ExecuteCommand(string uniqueName)
        {
            Command command = FindCommand(uniqueName);
            if (command == null)
                throw new ArgumentException("No command has this name: " + uniqueName);
            CancelCurrentCommand();
            CurrentCommand = command;
            command.Start();
        }

        /// <summary>Cancels the running command, as Esc does; does nothing when no command runs.</summary>
        public void CancelCurrentCommand()
        {
            if (CurrentCommand != null)
                CurrentCommand.Finish();
        }

        public void AddMacroCommand(string name, string group, MacroCommandCallback callback)
        {
            macroCommands.Add(new MacroCommand(name, group, callback));
            MacroCommandsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveMacroCommand(MacroCommandCallback callback)
        {
            macroCommands.RemoveAll(m => m.Callback.Equals(callback));
            MacroCommandsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Runs a macro command by name, as its menu entry does; false when there is none.</summary>
        public bool ExecuteMacroCommand(string name)
        {
            MacroCommand macroCommand = macroCommands.Find(m => m.Name == name);
            if (macroCommand == null)
                return false;
            macroCommand.Callback();
            return true;
        }

        internal void OnEnded(Command command)
        {
            if (CurrentCommand == command)
                CurrentCommand = null;
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private Command FindCommand(string uniqueName)
        {
            return commands.Find(c => c.UniqueName == uniqueName);
        }
    }

    internal sealed class MacroCommand
    {
        public MacroCommand(string name, string group, MacroCommandCallback callback)
        {
            Name = name;
            Group = group;
            Callback = callback;
        }

        public string Name { get; }

        public string Group { get; }

        public MacroCommandCallback Callback { get; }
    }

    /// <summary>
    /// A command: its parameter groups, and while it runs the item being asked (the current item of one
    /// group), the temporary value under the cursor and the rubber band shapes.
    /// </summary>
    public class Command
    {
        private readonly CommandManager manager;
        private bool running;
        private readonly HashSet<ParameterItem> givenItems = new HashSet<ParameterItem>();
        private CommandParameterGroup askedGroup;
        private ParameterItem temporaryItem;
        private Shape[] rubberBandShapes = new Shape[0];

        internal Command(CommandManager manager, string uniqueName, string caption)
        {
            this.manager = manager;
            UniqueName = uniqueName;
            Caption = caption;
            ParameterGroups = new CommandParameterGroupCollection(this);
        }

        public event CommandBeginEventHandler Begin;

        public event EventHandler End;

        public event CommandParameterChangedEventHandler ParameterChanged;

        public event CommandMouseMoveEventHandler MouseMove;

        public event CommandParameterGroupCurrentIndexChangedEventHandler ParameterGroupCurrentIndexChanged;

        public string UniqueName { get; }

        public string Caption { get; }

        public CommandParameterGroupCollection ParameterGroups { get; }

        /// <summary>The item being asked for; null when the command does not run.</summary>
        public ParameterItem CurrentParameterItem
        {
            get { return running && askedGroup != null ? askedGroup.CurrentItem : null; }
        }

        /// <summary>The preview shapes given by DrawShapeRubberBand, kept until the next mouse move or input.</summary>
        public Shape[] RubberBandShapes
        {
            get { return rubberBandShapes; }
        }

        public ParameterItem GetParameterItemByID(int id)
        {
            foreach (CommandParameterGroup group in ParameterGroups)
            {
                foreach (ParameterItem item in group.Items)
                {
                    if (item.ID == id)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The item with the value under the cursor when it is the item being asked and the mouse has
        /// moved; otherwise the item itself.
        /// </summary>
        public ParameterItem GetTemporaryParameterItemByID(int id)
        {
            ParameterItem item = GetParameterItemByID(id);
            if (item != null && temporaryItem != null && temporaryItem.ID == id && item == CurrentParameterItem)
                return temporaryItem;
            return item;
        }

        public void DrawShapeRubberBand(Shape[] shapes)
        {
            rubberBandShapes = shapes ?? new Shape[0];
            manager.OnChanged();
        }

        /// <summary>
        /// Typed input for the item being asked: "x,y" for a point, a point list or a shape (picked at
        /// that point), a number for a length or double item, an item text or 0-based index for a list,
        /// any text for a text item. Empty input completes a point list, gives a text item the empty
        /// text, and gives any other item its present value again. False when the input does not fit.
        /// </summary>
        public bool InputText(string typed)
        {
            ParameterItem item = CurrentParameterItem;
            if (item == null)
                return false;
            string text = (typed ?? "").Trim();

            if (text.Length == 0)
            {
                if (item is PointListParameterItem)
                    return CompletePointList();
                if (item is TextParameterItem textItem)
                {
                    textItem.SetText("");
                    GiveValue(item);
                    return true;
                }
                if (item.IsEmpty)
                    return false;
                GiveValue(item);
                return true;
            }

            if (item is PointParameterItem || item is PointListParameterItem || item is ShapeParameterItem)
            {
                Point2d point;
                if (!TryParsePoint(text, out point))
                    return false;
                return InputPoint(point);
            }
            if (item is LengthParameterItem lengthItem)
            {
                double length;
                if (!TryParseNumber(text, out length))
                    return false;
                lengthItem.SetLength(length);
                GiveValue(item);
                return true;
            }
            if (item is DoubleParameterItem doubleItem)
            {
                double value;
                if (!TryParseNumber(text, out value))
                    return false;
                doubleItem.SetValue(value);
                GiveValue(item);
                return true;
            }
            if (item is ListParameterItem listItem)
            {
                int index = Array.IndexOf(listItem.Items, text);
                if (index < 0 && !(int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out index)
                    && index >= 0 && index < listItem.Items.Length))
                    return false;
                listItem.Choose(index);
                GiveValue(item);
                return true;
            }
            if (item is TextParameterItem textParameterItem)
            {
                textParameterItem.SetText(text);
                GiveValue(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A click in the view at a drawing point: the point for a point item, one more point for a
        /// point list, the nearest shape the filter allows for a shape item. False for other items.
        /// </summary>
        public bool InputPoint(Point2d point)
        {
            return InputPoint(point, double.PositiveInfinity);
        }

        /// <summary>Ends the point list being asked for (Enter on an empty box).</summary>
        public bool CompletePointList()
        {
            PointListParameterItem listItem = CurrentParameterItem as PointListParameterItem;
            if (listItem == null || listItem.IsEmpty || listItem.Complete)
                return false;
            listItem.Complete = true;
            GiveValue(listItem);
            return true;
        }

        /// <summary>Makes another item of the asked group its current item (e.g. 測定点 / 測定点(連続)).</summary>
        public bool SelectGroupItem(int index)
        {
            CommandParameterGroup group = running ? askedGroup : null;
            if (group == null || index < 0 || index >= group.Items.Count)
                return false;
            int oldIndex = group.CurrentIndex;
            if (oldIndex == index)
                return true;
            group.CurrentIndex = index;
            temporaryItem = null;
            ParameterGroupCurrentIndexChanged?.Invoke(this, new CommandParameterGroupCurrentIndexChangedEventArgs(group, oldIndex, index));
            if (!running)
                return true;
            if (!ParameterGroups.Contains(askedGroup))
                AskNextEmpty(null);
            manager.OnChanged();
            return true;
        }

        /// <summary>Asks for the current item of another group, so that a person can change a value given before.</summary>
        public bool SelectParameterGroup(int groupIndex)
        {
            if (!running || groupIndex < 0 || groupIndex >= ParameterGroups.Count)
                return false;
            askedGroup = ParameterGroups[groupIndex];
            temporaryItem = null;
            manager.OnChanged();
            return true;
        }

        /// <summary>The cursor moved to a drawing point: it becomes the temporary value and MouseMove is raised.</summary>
        public void MoveMouse(Point2d point)
        {
            MoveMouse(point, double.PositiveInfinity);
        }

        internal bool InputPoint(Point2d point, double pickTolerance)
        {
            ParameterItem item = CurrentParameterItem;
            if (item is ListParameterItem && !item.IsEmpty)
            {
                // A click while a list is asked keeps its choice and goes to the next input.
                GiveValue(item);
                return running && CurrentParameterItem != item && InputPoint(point, pickTolerance);
            }
            if (item is PointParameterItem pointItem)
            {
                pointItem.SetPoint(point);
            }
            else if (item is PointListParameterItem listItem)
            {
                if (listItem.Complete)
                    listItem.Clear();
                listItem.AddPoint(point);
            }
            else if (item is ShapeParameterItem shapeItem)
            {
                Shape shape = PickShape(point, shapeItem.ShapeTypeFilter, pickTolerance);
                if (shape == null)
                    return false;
                shapeItem.SetShape(shape, ToWorld(point));
            }
            else
            {
                return false;
            }
            GiveValue(item);
            return true;
        }

        internal void MoveMouse(Point2d point, double pickTolerance)
        {
            ParameterItem item = CurrentParameterItem;
            if (item == null)
                return;
            rubberBandShapes = new Shape[0];
            temporaryItem = null;
            if (item is PointParameterItem)
            {
                PointParameterItem pointItem = (PointParameterItem)item.CloneItem();
                pointItem.SetPoint(point);
                temporaryItem = pointItem;
            }
            else if (item is PointListParameterItem)
            {
                PointListParameterItem listItem = (PointListParameterItem)item.CloneItem();
                if (listItem.Complete)
                    listItem.Clear();
                listItem.AddPoint(point);
                temporaryItem = listItem;
            }
            else if (item is ShapeParameterItem)
            {
                ShapeParameterItem shapeItem = (ShapeParameterItem)item.CloneItem();
                Shape shape = PickShape(point, shapeItem.ShapeTypeFilter, pickTolerance);
                if (shape == null)
                    shapeItem.Reset();
                else
                    shapeItem.SetShape(shape, ToWorld(point));
                temporaryItem = shapeItem;
            }
            MouseMove?.Invoke(this, new CommandMouseMoveEventArgs());
            manager.OnChanged();
        }

        internal void Start()
        {
            foreach (CommandParameterGroup group in ParameterGroups)
            {
                foreach (ParameterItem item in group.Items)
                {
                    if (item.ValueSaveMode == ParameterValueSaveMode.DontSave)
                        item.Reset();
                }
            }
            running = true;
            givenItems.Clear();
            askedGroup = null;
            temporaryItem = null;
            rubberBandShapes = new Shape[0];
            Begin?.Invoke(this, new CommandBeginEventArgs());
            if (!running)
                return;
            AskNextEmpty(null);
            manager.OnChanged();
        }

        internal void Finish()
        {
            if (!running)
                return;
            running = false;
            askedGroup = null;
            temporaryItem = null;
            rubberBandShapes = new Shape[0];
            manager.OnEnded(this);
            End?.Invoke(this, EventArgs.Empty);
            manager.OnChanged();
        }

        /// <summary>Raises ParameterChanged for a value just stored and acts on the state the handler set.</summary>
        private void GiveValue(ParameterItem item)
        {
            temporaryItem = null;
            rubberBandShapes = new Shape[0];
            givenItems.Add(item);
            CommandParameterChangedEventArgs e = new CommandParameterChangedEventArgs(item.ID);
            ParameterChanged?.Invoke(this, e);
            if (!running)
                return;
            switch (e.CommandState)
            {
                case CommandState.CommandFinished:
                case CommandState.Cancel:
                    Finish();
                    return;
                case CommandState.TemporaryParameter:
                    AskAgain(item);
                    break;
                default:
                    PointListParameterItem listItem = item as PointListParameterItem;
                    if (listItem != null && !listItem.Complete)
                        AskAgain(item);
                    else
                        AskNextEmpty(item);
                    break;
            }
            manager.OnChanged();
        }

        private void AskAgain(ParameterItem item)
        {
            CommandParameterGroup group = item.Group;
            if (group != null && ParameterGroups.Contains(group) && group.CurrentItem == item)
                askedGroup = group;
            else
                AskNextEmpty(null);
        }

        /// <summary>Asks for the first current item in group order that is empty or not given yet in this run; when there is none, the item given (or the first group).</summary>
        private void AskNextEmpty(ParameterItem given)
        {
            foreach (CommandParameterGroup group in ParameterGroups)
            {
                ParameterItem current = group.CurrentItem;
                if (current != null && (current.IsEmpty || !givenItems.Contains(current)))
                {
                    askedGroup = group;
                    return;
                }
            }
            if (given != null && given.Group != null && ParameterGroups.Contains(given.Group))
                askedGroup = given.Group;
            else
                askedGroup = ParameterGroups.Count > 0 ? ParameterGroups[0] : null;
        }

        private Shape PickShape(Point2d point, ShapeTypeFilters filter, double pickTolerance)
        {
            Document document = manager.Documents.ActiveDocument;
            Drawing drawing = document == null ? null : document.CurrentDrawing;
            if (drawing == null)
                return null;
            Shape nearest = null;
            double nearestDistance = pickTolerance;
            Shape shape = null;
            while ((shape = drawing.Shapes.GetNextShape(shape)) != null)
            {
                if (!Accepts(filter, shape))
                    continue;
                double distance = shape.GetDistance(point);
                if (distance <= nearestDistance)
                {
                    nearest = shape;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        private static bool Accepts(ShapeTypeFilters filter, Shape shape)
        {
            if (filter == 0)
                return true;
            if ((filter & ShapeTypeFilters.Text) != 0 && shape is TextShape)
                return true;
            bool closed = shape is CircleShape || (shape is PolylineShape && IsClosed((PolylineShape)shape));
            bool open = shape is LineShape || shape is StraightLineShape
                || (shape is PolylineShape && !closed);
            return ((filter & ShapeTypeFilters.OpenLine) != 0 && open)
                || ((filter & ShapeTypeFilters.CloseLine) != 0 && closed);
        }

        private static bool IsClosed(PolylineShape polyline)
        {
            Point2d[] points = polyline.Points;
            if (points == null || points.Length < 3)
                return false;
            Point2d first = points[0];
            Point2d last = points[points.Length - 1];
            return Math.Abs(first.X - last.X) <= Precision.Confusion && Math.Abs(first.Y - last.Y) <= Precision.Confusion;
        }

        /// <summary>A drawing point as the world point of the current layout (the pick point a shape item holds).</summary>
        private Point2d ToWorld(Point2d point)
        {
            Document document = manager.Documents.ActiveDocument;
            Layout layout = document == null ? null : document.CurrentLayout;
            if (layout == null)
                return point;
            double x = point.X * layout.ScaleX;
            double y = point.Y * layout.ScaleY;
            double angle = layout.Angle * Math.PI / 180.0;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new Point2d(layout.Origin.X + x * cos - y * sin, layout.Origin.Y + x * sin + y * cos);
        }

        private static bool TryParsePoint(string text, out Point2d point)
        {
            point = new Point2d();
            string[] parts = text.Split(',');
            double x;
            double y;
            if (parts.Length != 2 || !TryParseNumber(parts[0], out x) || !TryParseNumber(parts[1], out y))
                return false;
            point = new Point2d(x, y);
            return true;
        }

        private static bool TryParseNumber(string text, out double value)
        {
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    public class CommandParameterGroupCollection : IEnumerable<CommandParameterGroup>
    {
        private readonly Command command;
        private readonly List<CommandParameterGroup> groups = new List<CommandParameterGroup>();

        internal CommandParameterGroupCollection(Command command)
        {
            this.command = command;
        }

        public int Count
        {
            get { return groups.Count; }
        }

        public CommandParameterGroup this[int index]
        {
            get { return groups[index]; }
        }

        /// <summary>Adds a group at the end holding one item.</summary>
        public CommandParameterGroup Add(ParameterItemType type, int id, string label)
        {
            return Insert(groups.Count, type, id, label);
        }

        /// <summary>Inserts a group holding one item before the group at the index.</summary>
        public CommandParameterGroup Insert(int index, ParameterItemType type, int id, string label)
        {
            CommandParameterGroup group = new CommandParameterGroup(command);
            group.Items.Add(type, id, label);
            groups.Insert(index, group);
            return group;
        }

        public void Remove(CommandParameterGroup group)
        {
            groups.Remove(group);
        }

        internal bool Contains(CommandParameterGroup group)
        {
            return groups.Contains(group);
        }

        internal int IndexOf(CommandParameterGroup group)
        {
            return groups.IndexOf(group);
        }

        public IEnumerator<CommandParameterGroup> GetEnumerator()
        {
            return ((IEnumerable<CommandParameterGroup>)groups.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Items of which the person gives one, the current item (e.g. a point or a point list).</summary>
    public class CommandParameterGroup
    {
        internal CommandParameterGroup(Command command)
        {
            Command = command;
            Items = new ParameterItemCollection(this);
        }

        public ParameterItemCollection Items { get; }

        public int CurrentIndex { get; internal set; }

        public ParameterItem CurrentItem
        {
            get { return CurrentIndex >= 0 && CurrentIndex < Items.Count ? Items[CurrentIndex] : null; }
        }

        internal Command Command { get; }
    }

    public class ParameterItemCollection : IEnumerable<ParameterItem>
    {
        private readonly CommandParameterGroup group;
        private readonly List<ParameterItem> items = new List<ParameterItem>();

        internal ParameterItemCollection(CommandParameterGroup group)
        {
            this.group = group;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ParameterItem this[int index]
        {
            get { return items[index]; }
        }

        public ParameterItem Add(ParameterItemType type, int id, string label)
        {
            if (group.Command.GetParameterItemByID(id) != null)
                throw new ArgumentException("The command has a parameter item with this ID already: " + id);
            ParameterItem item = ParameterItem.Create(type, id, label);
            item.Group = group;
            items.Add(item);
            return item;
        }

        public IEnumerator<ParameterItem> GetEnumerator()
        {
            return ((IEnumerable<ParameterItem>)items.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class ParameterItem
    {
        internal ParameterItem(ParameterItemType itemType, int id, string label)
        {
            ItemType = itemType;
            ID = id;
            Label = label;
            Description = "";
        }

        public int ID { get; }

        public string Label { get; }

        public ParameterItemType ItemType { get; }

        public string Description { get; set; }

        /// <summary>LocalMemory and FullySave keep the value for the next run of the command.</summary>
        public ParameterValueSaveMode ValueSaveMode { get; set; }

        public CommandParameterGroup Group { get; internal set; }

        /// <summary>The index of the item's group among the command's parameter groups; -1 once removed.</summary>
        public int Index
        {
            get { return Group == null ? -1 : Group.Command.ParameterGroups.IndexOf(Group); }
        }

        public abstract bool IsEmpty { get; }

        internal abstract void Reset();

        internal virtual ParameterItem CloneItem()
        {
            return (ParameterItem)MemberwiseClone();
        }

        internal static ParameterItem Create(ParameterItemType type, int id, string label)
        {
            switch (type)
            {
                case ParameterItemType.ShapeItem:
                    return new ShapeParameterItem(id, label);
                case ParameterItemType.ListItem:
                    return new ListParameterItem(id, label);
                case ParameterItemType.DoubleRangeItem:
                    return new DoubleParameterItem(id, label);
                case ParameterItemType.ScreenPointItem:
                    return new PointParameterItem(id, label);
                case ParameterItemType.LengthItem:
                    return new LengthParameterItem(id, label);
                case ParameterItemType.ScreenPointListItem:
                    return new PointListParameterItem(id, label);
                case ParameterItemType.ParameterItemText:
                    return new TextParameterItem(id, label);
                default:
                    throw new ArgumentException("Unknown parameter item type: " + type);
            }
        }
    }

    public class PointParameterItem : ParameterItem
    {
        private bool given;

        internal PointParameterItem(int id, string label)
            : base(ParameterItemType.ScreenPointItem, id, label)
        {
        }

        public Point2d Point { get; private set; }

        public override bool IsEmpty
        {
            get { return !given; }
        }

        internal void SetPoint(Point2d point)
        {
            Point = point;
            given = true;
        }

        internal override void Reset()
        {
            Point = new Point2d();
            given = false;
        }
    }

    public class PointListParameterItem : ParameterItem
    {
        private List<Point2d> points = new List<Point2d>();

        internal PointListParameterItem(int id, string label)
            : base(ParameterItemType.ScreenPointListItem, id, label)
        {
        }

        public Point2d[] Points
        {
            get { return points.ToArray(); }
        }

        /// <summary>True once the person has ended the list.</summary>
        public bool Complete { get; internal set; }

        public override bool IsEmpty
        {
            get { return points.Count == 0; }
        }

        internal void AddPoint(Point2d point)
        {
            points.Add(point);
        }

        internal void Clear()
        {
            points.Clear();
            Complete = false;
        }

        internal override void Reset()
        {
            Clear();
        }

        internal override ParameterItem CloneItem()
        {
            PointListParameterItem clone = (PointListParameterItem)base.CloneItem();
            clone.points = new List<Point2d>(points);
            return clone;
        }
    }

    public class ListParameterItem : ParameterItem
    {
        private string[] items = new string[0];
        private int selectedIndex = -1;
        private int initialIndex = -1;

        internal ListParameterItem(int id, string label)
            : base(ParameterItemType.ListItem, id, label)
        {
        }

        public string[] Items
        {
            get { return items; }
            set { items = value ?? new string[0]; }
        }

        /// <summary>The chosen entry; an index set here is also the one a DontSave item returns to at the next run.</summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                initialIndex = value;
            }
        }

        public override bool IsEmpty
        {
            get { return selectedIndex < 0 || selectedIndex >= items.Length; }
        }

        internal void Choose(int index)
        {
            selectedIndex = index;
        }

        internal override void Reset()
        {
            selectedIndex = initialIndex;
        }
    }

    public class TextParameterItem : ParameterItem
    {
        private bool given;

        internal TextParameterItem(int id, string label)
            : base(ParameterItemType.ParameterItemText, id, label)
        {
            Text = "";
        }

        public string Text { get; private set; }

        public override bool IsEmpty
        {
            get { return !given; }
        }

        internal void SetText(string text)
        {
            Text = text ?? "";
            given = true;
        }

        internal override void Reset()
        {
            Text = "";
            given = false;
        }
    }

    public class LengthParameterItem : ParameterItem
    {
        private bool given;

        internal LengthParameterItem(int id, string label)
            : base(ParameterItemType.LengthItem, id, label)
        {
        }

        public double Length { get; private set; }

        public override bool IsEmpty
        {
            get { return !given; }
        }

        internal void SetLength(double length)
        {
            Length = length;
            given = true;
        }

        internal override void Reset()
        {
            Length = 0.0;
            given = false;
        }
    }

    public class DoubleParameterItem : ParameterItem
    {
        private bool given;

        internal DoubleParameterItem(int id, string label)
            : base(ParameterItemType.DoubleRangeItem, id, label)
        {
        }

        public double Value { get; private set; }

        public override bool IsEmpty
        {
            get { return !given; }
        }

        internal void SetValue(double value)
        {
            Value = value;
            given = true;
        }

        internal override void Reset()
        {
            Value = 0.0;
            given = false;
        }
    }

    /// <summary>The shape a shape item holds.</summary>
    public class PickedShape
    {
        internal PickedShape(Shape shape)
        {
            Shape = shape;
        }

        public Shape Shape { get; }
    }

    public class ShapeParameterItem : ParameterItem
    {
        internal ShapeParameterItem(int id, string label)
            : base(ParameterItemType.ShapeItem, id, label)
        {
        }

        public ShapeTypeFilters ShapeTypeFilter { get; set; }

        /// <summary>The picked shape; null while the item is empty.</summary>
        public PickedShape Shape { get; private set; }

        /// <summary>The point the shape was picked at, in world coordinates of the current layout.</summary>
        public Point2d PickPoint { get; private set; }

        public override bool IsEmpty
        {
            get { return Shape == null; }
        }

        internal void SetShape(Shape shape, Point2d pickPoint)
        {
            Shape = new PickedShape(shape);
            PickPoint = pickPoint;
        }

        internal override void Reset()
        {
            Shape = null;
            PickPoint = new Point2d();
        }
    }
}
