using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using NetLoc;
using Utilities;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// This is the basic implementation of ScriptureViewSource, which provides lists of view names and views.
    /// </summary>
    public class ScriptureViewSource
    {
        private List<string> resourcePaths;
        private List<string> directories;
        private List<ScriptureView> extraViews;
        private ScriptureView defaultView;

        /// <summary>
        /// The standard views alone.
        /// </summary>
        public ScriptureViewSource()
            : this(true)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="includeStandardViews">if true: include the standard set of views with
        /// Synozo (Synozo.ScriptureViews.objectType.subtype.extention)</param>
        /// <param name="extraViews">Any extra views which should be added to the list of
        /// views.</param>
        public ScriptureViewSource(bool includeStandardViews, params ScriptureView[] extraViews)
            : this(includeStandardViews, new List<string>(), new List<string>(), extraViews)
        {
        }

        /// <summary>
        /// Constructor with additional file paths which may have views.
        /// </summary>
        /// <param name="includeStandardViews">if true: include the standard set of views with
        /// Synozo (Synozo.ScriptureViews.objectType.subtype.extention)</param>
        /// <param name="resourcePaths">List of file paths to check for resources containing views.</param>
        /// <param name="directories">List of directory paths to check for files containing views.</param>
        /// <param name="extraViews">Array of views to be added to the ScriptureViewSource</param>
        public ScriptureViewSource(bool includeStandardViews, List<string> resourcePaths,
            List<string> directories, params ScriptureView[] extraViews)
        {
            // The caller's list is kept and changed, not copied. Adding the standard prefix below
            // also adds it to the list the caller passed in.
            this.resourcePaths = resourcePaths;

            // The standard prefix goes after any caller paths, so LoadFile searches caller
            // resources before the standard ones.
            if (includeStandardViews)
                resourcePaths.Add("Synozo.ScriptureViews.");

            this.directories = directories;

            this.extraViews = new List<ScriptureView>(extraViews);
        }


        [LocalizeAttribute]
        private static List<LocKey> FindScriptureViewLocKeys()
        {
            // Only the standard views and embedded resources are used to collect the names for
            // localization.
            ScriptureViewSource dummyVS = new ScriptureViewSource(true);

            List<LocKey> locKeys = new List<LocKey>();
            foreach (ScriptureView view in dummyVS.GetAllViews())
                locKeys.Add(view.NameLocKey);

            return locKeys;
        }

        /// <summary>
        /// Gets or sets the default view that will be used in place of any views which aren't found
        /// </summary>
        public ScriptureView DefaultView
        {
            get { return defaultView; }
            set { defaultView = value; }
        }

        /// <summary>
        /// Returns the all view names.
        /// </summary>
        public List<string> GetAllViewNames()
        {
            List<string> allViews = new List<string>();

            // Names from files come first, then extra views. An extra view with the same name as a
            // file view is listed twice.
            allViews.AddRange(GetViewNamesFromFileList(GetFileList()));

            foreach (ScriptureView view in extraViews)
                allViews.Add(view.Name);

            return allViews;
        }

        /// <summary>
        /// Returns all views
        /// </summary>
        public List<ScriptureView> GetAllViews()
        {
            List<ScriptureView> views = new List<ScriptureView>();
            foreach (string name in GetAllViewNames())
            {
                ScriptureView view = GetViewByName(name);
                if (view != null)
                    views.Add(view);
            }

            return views;
        }

        /// <summary>
        /// Returns the view matching the given name
        /// </summary>
        public ScriptureView GetViewByName(string name)
        {
            // A view built from files takes precedence over an extra view with the same name.
            ScriptureView result = CreateByName(name);
            if (result != null)
                return result;

            foreach (ScriptureView sv in extraViews)
                if (sv.Name == name)
                    return sv;

            // May be null if no DefaultView was set and nothing matched.
            return defaultView;
        }

        /// <summary>
        /// Returns all LocKeys which may be output by all ScriptureViews.
        /// </summary>
        public List<LocKey> GetLocKeys()
        {
            List<LocKey> locKeys = new List<LocKey>();
            foreach (ScriptureView view in GetAllViews())
                locKeys.AddRange(view.GetLocKeys());
            return locKeys;
        }

        private ScriptureView CreateByName(string name) // DON'T ALLOW WRITES OUT TO (PROJ_DIR + ViewDef\) here.
        {
            // XSLTForward and XSLTReverse *should* both be in Standard Format, and
            // preferrably *normalized* standard format.

            string xsltForward = LoadFile(name + ".xslt");
            // The reverse XSLT alone does not make a view exist. It is used only if at least one
            // of the other three files is found.
            string xsltReverse = LoadFile(name + "-Reverse.xslt");
            string css = LoadFile(name + ".css");
            string settingsText = LoadFile(name + ".xml");

            // If none of these files exist, this view does not exist within Synozo.

            if (xsltForward == null && css == null && settingsText == null)
                return null;

            // With no settings file the view gets default settings.
            ScriptureViewSettings settings = new ScriptureViewSettings();

            if (settingsText != null)
            {
                using (StringReader reader = new StringReader(settingsText))
                {
                    XmlSerializer serializer = Memento.CreateXmlSerializer(typeof(ScriptureViewSettings));
                    settings = (ScriptureViewSettings)serializer.Deserialize(reader);
                }
            }

            // If XSLT's are missing, use the default view's XSLT's.

            if (xsltForward == null && xsltReverse == null)
            {
                // Can't fall back to defaults if neither exist.
                if (DefaultView == null)
                    return null;

                xsltForward = DefaultView.XsltForward;
                xsltReverse = DefaultView.XsltReverse;
            }

            ScriptureView newView = new ScriptureView(name, xsltForward, xsltReverse, css, settings);
            newView.XmlResolver = new ScriptureViewXmlResolver(this);
            newView.ViewSource = this;

            return newView;
        }

        private List<string> GetFileList()
        {
            List<string> fileList = new List<string>();

            // Resource names are stripped of their prefix, so "Synozo.ScriptureViews.X.css"
            // becomes "X.css". Directory entries keep their full paths. Both work because only the
            // name without its extension is used later.
            foreach (string file in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                foreach (string resourcePath in resourcePaths)
                    if (file.StartsWith(resourcePath))
                        fileList.Add(file.Substring(resourcePath.Length));
            }

            foreach (string path in directories)
                if (Directory.Exists(path))
                    fileList.AddRange(Directory.GetFiles(path));

            return fileList;
        }

        /// <summary>
        /// Searches known directories and returns the contents of the file if it's found.
        /// </summary>
        /// <param name="name">Name of file to load</param>
        public string LoadFile(string name)
        {
            // Resources are searched before directories, and the first match wins. A file on disk
            // cannot replace an embedded resource of the same name.
            foreach (string path in resourcePaths)
            {
                string text = LoadResource(path, name);
                if (text != null)
                    return text;
            }
            foreach (string path in directories)
            {
                string text = LoadFile(path, name);
                if (text != null)
                    return text;
            }

            return null;
        }

        private static List<string> GetViewNamesFromFileList(List<string> fileNames)
        {
            // RETURNS A *UNIQUE* LIST OF VIEW NAMES FROM THE GIVEN LIST OF FILENAMES!!!
            // ALWAYS APPLY STANDARD VIEWS TO THIS CALL!!!

            List<string> viewNames = new List<string>();

            foreach (string filename in fileNames)
            {
                // Skips reverse XSLTs. The whole path is checked, so any file whose directory path
                // contains "-Reverse" is skipped too.
                if (filename.Contains("-Reverse")) // Don't GetFileName withoutExtension.
                    continue;

                string viewName = Path.GetFileNameWithoutExtension(filename);

                if (viewNames.Contains(viewName))
                    continue;

                // Ignore everything but files ending with .css or .xml
                // This ensures this file has a chance to be viewed in Synozo.
                if (!filename.EndsWith(".css") && !filename.EndsWith(".xml"))
                    continue;

                viewNames.Add(viewName);
            }

            return viewNames;
        }

        private static string LoadFile(string path, string name)
        {
            if (!File.Exists(Path.Combine(path, name)))
                return null;

            // File.OpenText reads the file as UTF-8.
            using (StreamReader reader = File.OpenText(Path.Combine(path, name)))
                return reader.ReadToEnd();
        }

        private static string LoadResource(string path, string name)
        {
            try
            {
                Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path + name);
                if (resourceStream == null)
                    return null;
                // The stream is not disposed here.
                return new StreamReader(resourceStream).ReadToEnd();
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }
    }
}
