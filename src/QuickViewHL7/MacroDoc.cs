/*
 * Loads a macro source file as text, reads its qvm:header block into properties, and expands its
 * qvm:includes block by inlining the files it names. Setting MacroSourcePath, or using the path
 * constructor, runs LoadSource and then ExtractMacroHeader in that order, because the header is
 * parsed from the text LoadSource stores. InsertIncludes works on the same stored text and
 * resolves include names against the folder LoadSource recorded, so it needs a successful load
 * first. MacroStatus holds a message from the most recent step, including any caught exception.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.Text;
namespace QuickViewHL7
{
    public class MacroDoc
    {
        #region Private Fields
        private string _sourcePath;
        /// <summary>
        /// Folder of the loaded file. Include names are resolved against it, and it is cleared
        /// whenever loading starts.
        /// </summary>
        private string _sourceDir;
        private string _sourceDoc;
        #endregion

        #region Public Properties
        public string MacroSourcePath 
        {
            get
            {
                return _sourcePath;
            }
            set
            {
                _sourcePath = value;
                // Setting an empty path keeps the previously loaded text and header values.
                if ((!string.IsNullOrEmpty(_sourcePath)) && LoadSource() ) ExtractMacroHeader();
            }
        }
        public string MacroSource 
        {
            get
            {
                return _sourceDoc;
            }
            set
            {
                // Replacing the text does not change the source folder or re-read the header; call
                // ExtractMacroHeader to refresh the properties.
                _sourceDoc = value;
            }
        }
        public string MacroName { get; internal set; }
        public string Purpose { get; internal set; }
        public bool ShowInMacroMenu { get; internal set; }
        public bool ShowInContextMenu { get; internal set; }
        public string MacroStatus { get; internal set; }
        public string ErrorTrapping { get; set; }
        #endregion

        #region Constructors
        public MacroDoc()
        {
            InitProperties();
        }
        public  MacroDoc(string docPath)
        {
            _sourcePath = docPath;
            if (LoadSource()) ExtractMacroHeader();
        }
        #endregion

        #region Public Methods

        public bool LoadSource()
        {
            // Cleared up front so that any failure below leaves no text or folder from an earlier
            // load.
            _sourceDoc =  "";
            _sourceDir = "";

            if (string.IsNullOrEmpty(_sourcePath))
            {
                MacroStatus = "No file pathname";
                return false;
            }

            try
            {
                var fileSource = new FileInfo(_sourcePath);
                if (!fileSource.Exists)
                {
                    MacroStatus = "File not found";
                    return false;
                }

                _sourceDir = fileSource.Directory.FullName;

                using (var reader = fileSource.OpenText())
                    _sourceDoc = reader.ReadToEnd();
                MacroStatus = string.Format("Source loaded, length={0}",_sourceDoc.Length);
                // An empty file still reports a length of 0 in MacroStatus but returns false, so
                // the header is not parsed.
                return _sourceDoc.Length > 0;
            }
            catch (Exception ex)
            { 
                MacroStatus = "Failed to load source file; " + ex.Message; 
            }

            return false;
        }
 
        public bool ExtractMacroHeader()
        {
            // Resets every header property first, so values from a previous macro never survive a
            // failed or partial parse.
            InitProperties();

            if (string.IsNullOrEmpty(_sourceDoc))
            {
                MacroStatus = "No macro source";
                return false;
            }

            MacroStatus = "Parsing header";    
            ErrorTrapping = "C"; // Default to catch on

            try
            {
                string headerDefinition = "";
                // The tag search ignores case, so <QVM:Header> is found too.
                int hdrStart = _sourceDoc.IndexOf("<qvm:header",StringComparison.InvariantCultureIgnoreCase);
                if (hdrStart > 0 )
                {
                    // Cuts from the opening tag onward, so the later searches count from its
                    // start.
                    headerDefinition = _sourceDoc.Substring(hdrStart);
                    hdrStart = headerDefinition.IndexOf("</qvm:header",StringComparison.InvariantCultureIgnoreCase);
                    if (hdrStart > 0)
                    {
                        // The closing tag text is 12 characters, so starting 11 past it begins at
                        // its last letter and finds the '>' that ends it; a closing tag at 40
                        // gives a search from 51, a '>' at 52, and a header of 53 characters.
                        hdrStart = headerDefinition.IndexOf(">",hdrStart + 11);
                        if (hdrStart > 0)
                        {
                            headerDefinition = headerDefinition.Substring(0,hdrStart + 1);
                            // XElement.Parse needs the qvm prefix declared with an xmlns attribute
                            // inside this fragment; otherwise it throws and the message lands in
                            // MacroStatus.
                            var hdrDoc = XElement.Parse(headerDefinition);
                            if (hdrDoc.HasElements)
                            {
                                foreach (var el in hdrDoc.Elements())
                                {
                                    // Matching uses the local name in lower case, so the prefix
                                    // and letter case do not matter. Unknown elements are ignored,
                                    // and a repeated element overwrites the earlier value.
                                    switch (el.Name.LocalName.ToLower())
                                    {
                                        case "macroname":
                                            MacroName = el.Value;
                                            continue;
                                        case "purpose":
                                            Purpose = el.Value;
                                            continue;
                                        case "errortrapping":
                                            switch(el.Value.ToUpper())
                                            {
                                                case "B":
                                                    ErrorTrapping = "B";
                                                    break;
                                                case "I":
                                                    ErrorTrapping = "I";
                                                    break;
                                                default:
                                                    ErrorTrapping = "C";
                                                    break;
                                            }
                                            continue;
                                        default:
                                            continue;
                                    }
                                }
                                MacroStatus = "Header ok";
                                return true;
                            }
                            // These throws are caught below and turned into a failed MacroStatus
                            // carrying the given message.
                            throw new Exception("The qvm:header section is not well formed");
                        }
                        throw new Exception("The qvm:header section is not terminated correctly");
                    }
                    throw new Exception("The qvm:header section is not terminated correctly");
                }
                throw new Exception("No qvm:header section found");
            }
            catch (Exception ex)
            {
                MacroStatus = "Failed; " + ex.Message;
            }

            return false;
        }

        public string InsertIncludes()
        {
            string macro = _sourceDoc;
            // Only the first includes block is expanded; a second one is copied through as plain
            // text.
            int pos = macro.IndexOf("<qvm:includes",StringComparison.InvariantCultureIgnoreCase);
            if (pos < 1) return macro;

            // Everything before the tag is kept: a tag at 10 keeps characters 0 to 9.
            var outText = new StringBuilder(macro.Substring(0,pos));
            macro = macro.Substring(pos);
            var includesBlock = "";
            pos = macro.IndexOf("</qvm:includes",StringComparison.InvariantCultureIgnoreCase);
            if (pos > 0)
            {
                // As with the header, the search for '>' starts inside the 14-character closing
                // tag text, at its 13th character, and stops at the first '>' after it.
                pos = macro.IndexOf(">",pos + 12);
                if (pos > 0)
                {
                    // The block from the opening through the closing tag is dropped from the
                    // output and replaced by the inlined file contents; the text after it is kept
                    // in macro.
                    includesBlock = macro.Substring(0, pos + 1);
                    macro = macro.Substring(pos + 1);
                    try
                    {
                        var doc = XElement.Parse(includesBlock);
                        if (doc.HasElements)
                        {
                            foreach (var el in doc.Elements())
                            {
                                if (el.Name.LocalName.ToLower() == "include")
                                {
                                    var iname = "";
                                    var itype = "";
                                    // Attribute names are matched case-insensitively, and type is
                                    // lowercased so that JS and Js count as js.
                                    foreach (var at in el.Attributes())
                                    {
                                        switch (at.Name.LocalName.ToLower())
                                        {
                                            case "name":
                                                iname = at.Value;
                                                break;
                                            case "type":
                                                itype = at.Value.ToLower();
                                                break;
                                        }

                                    }
                                    // An include without a name, or naming a file absent from the
                                    // macro's folder, adds nothing; a rooted name is used as given
                                    // by Path.Combine.
                                    if ((!string.IsNullOrEmpty(iname)))
                                    {
                                        var incFile = new FileInfo(Path.Combine(_sourceDir,iname));
                                        if (incFile.Exists)
                                        {
                                            var includeText = "";
                                            using (var reader = incFile.OpenText())
                                                includeText = reader.ReadToEnd();
                                            // js text is wrapped in a script element, css text in
                                            // a style element, and any other type is inserted raw.
                                            if (itype == "js") outText.Append("\n<script type=\"text/javascript\">\n");
                                            else if (itype == "css") outText.Append("\n<style type=\"text/css\">\n");
                                            outText.Append(includeText);
                                            if (itype == "js") outText.Append("\n</script>\n");
                                            else if (itype == "css") outText.Append("\n</style>\n");
                                        }
                                    }
                                }
                            }
                        }
                    } catch (Exception ex)
                    {
                        // A parse or read error keeps whatever was appended so far, drops the
                        // block, still appends the text that follows it, and is told in MacroStatus.
                        Console.WriteLine(ex.Message);
                        MacroStatus = "Failed; " + ex.Message;
                    }
                }
            }

            // The text after the includes block follows the inserted contents, as does the
            // untouched remainder, tag included, when the block was not closed.
            if (macro.Length > 0) outText.Append(macro);
            return outText.ToString();
        }
        #endregion

        private bool ParseMacroFile()
        {
            return false;
        }

        /// <summary>
        /// Defaults for a macro with no header: empty name and purpose, hidden from both menus, and
        /// error trapping C.
        /// </summary>
        private void InitProperties()
        {
            MacroName = string.Empty;
            Purpose = string.Empty;
            ShowInContextMenu = false;
            ShowInMacroMenu = false;
            MacroStatus = "";
            ErrorTrapping = "C";
        }
    }
}
