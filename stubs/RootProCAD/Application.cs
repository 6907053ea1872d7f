// Stands in for the host CAD: the application object every add-in derives from, and the host state they share.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RootPro.RootProCAD
{
    public class ShapeSettingsEventArgs : EventArgs
    {
    }

    public delegate void ShapeSettingsEventHandler(object sender, ShapeSettingsEventArgs e);

    public class CurrentDrawingChangedEventArgs : EventArgs
    {
    }

    public delegate void CurrentDrawingChangedEventHandler(object sender, CurrentDrawingChangedEventArgs e);

    public class CurrentLayerChangedEventArgs : EventArgs
    {
    }

    public delegate void CurrentLayerChangedEventHandler(object sender, CurrentLayerChangedEventArgs e);

    public class LayerEventArgs : EventArgs
    {
    }

    public delegate void LayerEventHandler(object sender, LayerEventArgs e);

    public class LayerChangedEventArgs : EventArgs
    {
    }

    public delegate void LayerChangedEventHandler(object sender, LayerChangedEventArgs e);

    public class LayerDeletingEventArgs : EventArgs
    {
    }

    public delegate void LayerDeletingEventHandler(object sender, LayerDeletingEventArgs e);

    /// <summary>
    /// The base of an add-in. The host creates it, sets AddInFullPath and runs FinishInitialization;
    /// closing the host runs OnShutdown. Every member reaches the state of the host that loaded it.
    /// </summary>
    public abstract class ApplicationEntryPoint
    {
        private Host host;

        public event ShapeSettingsEventHandler ShapeSettingsChanged;

        public event CurrentDrawingChangedEventHandler CurrentDrawingChanged;

        public event CurrentLayerChangedEventHandler CurrentLayerChanged;

        public event LayerEventHandler LayerAdded;

        public event LayerChangedEventHandler LayerChanged;

        public event LayerDeletingEventHandler LayerDeleting;

        public UI.CustomDockingBarCollection DockingBars
        {
            get { return host.DockingBars; }
        }

        public Command.CommandManager CommandManager
        {
            get { return host.CommandManager; }
        }

        public ShapeFactory ShapeFactory
        {
            get { return host.ShapeFactory; }
        }

        public Geometry.GeometryUtility Geometry
        {
            get { return host.Geometry; }
        }

        public NumericTextConverter NumericTextConverter
        {
            get { return host.NumericTextConverter; }
        }

        public DocumentCollection Documents
        {
            get { return host.Documents; }
        }

        public Document ActiveDocument
        {
            get { return host.Documents.ActiveDocument; }
        }

        /// <summary>A view on the current drawing of the active document; null when no document is open.</summary>
        public UI.DrawingView ActiveTabView
        {
            get { return host.ActiveTabView; }
        }

        /// <summary>The full path of the assembly the add-in was loaded from.</summary>
        public string AddInFullPath { get; private set; }

        protected abstract string PrimaryCookie { get; }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnShutdown()
        {
        }

        internal void Start(Host host, string addInFullPath)
        {
            this.host = host;
            AddInFullPath = addInFullPath;
            FinishInitialization();
        }

        internal void Stop()
        {
            OnShutdown();
        }

        internal void RaiseCurrentDrawingChanged()
        {
            CurrentDrawingChanged?.Invoke(this, new CurrentDrawingChangedEventArgs());
        }
    }

    /// <summary>The state of one running host, shared by its window and every add-in it loads.</summary>
    internal sealed class Host
    {
        private readonly List<ApplicationEntryPoint> addIns = new List<ApplicationEntryPoint>();

        public Host()
        {
            Documents = new DocumentCollection();
            CommandManager = new Command.CommandManager(Documents);
            DockingBars = new UI.CustomDockingBarCollection();
            ShapeFactory = new ShapeFactory();
            Geometry = new Geometry.GeometryUtility();
            NumericTextConverter = new NumericTextConverter();
            Documents.ActiveDocumentChanged += (sender, e) => RaiseCurrentDrawingChanged();
        }

        public DocumentCollection Documents { get; }

        public Command.CommandManager CommandManager { get; }

        public UI.CustomDockingBarCollection DockingBars { get; }

        public ShapeFactory ShapeFactory { get; }

        public Geometry.GeometryUtility Geometry { get; }

        public NumericTextConverter NumericTextConverter { get; }

        public IList<ApplicationEntryPoint> AddIns
        {
            get { return addIns.AsReadOnly(); }
        }

        public UI.DrawingView ActiveTabView
        {
            get
            {
                Document document = Documents.ActiveDocument;
                Drawing drawing = document == null ? null : document.CurrentDrawing;
                return drawing == null ? null : new UI.DrawingView(drawing);
            }
        }

        /// <summary>
        /// Loads every assembly in the folder that refers to this one and holds a class derived from
        /// ApplicationEntryPoint: creates the class, sets AddInFullPath and runs FinishInitialization.
        /// </summary>
        public void LoadAddIns(string folder)
        {
            string hostName = typeof(ApplicationEntryPoint).Assembly.GetName().Name;
            string[] files = Directory.GetFiles(folder, "*.dll").Concat(Directory.GetFiles(folder, "*.exe"))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToArray();
            foreach (string file in files)
            {
                Assembly assembly;
                try
                {
                    if (AssemblyName.GetAssemblyName(file).Name == hostName)
                        continue;
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                if (!assembly.GetReferencedAssemblies().Any(n => n.Name == hostName))
                    continue;
                foreach (Type type in GetLoadableTypes(assembly))
                {
                    if (!IsAddInClass(type))
                        continue;
                    ApplicationEntryPoint addIn = (ApplicationEntryPoint)Activator.CreateInstance(type);
                    addIns.Add(addIn);
                    addIn.Start(this, Path.GetFullPath(assembly.Location));
                }
            }
        }

        /// <summary>Cancels the running command and runs every add-in's OnShutdown.</summary>
        public void Shutdown()
        {
            CommandManager.CancelCurrentCommand();
            foreach (ApplicationEntryPoint addIn in addIns)
                addIn.Stop();
        }

        private void RaiseCurrentDrawingChanged()
        {
            foreach (ApplicationEntryPoint addIn in addIns)
                addIn.RaiseCurrentDrawingChanged();
        }

        /// <summary>A class derived from ApplicationEntryPoint; a type whose own dependencies cannot load (e.g. WPF under Mono) is not one.</summary>
        private static bool IsAddInClass(Type type)
        {
            try
            {
                return !type.IsAbstract && type.IsSubclassOf(typeof(ApplicationEntryPoint));
            }
            catch (Exception e) when (e is TypeLoadException || e is IOException)
            {
                return false;
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
