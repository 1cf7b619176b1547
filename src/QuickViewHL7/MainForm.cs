/*
 * Shows an HL7 message as a tree that is built as it is expanded. OpenMessage makes one node a
 * segment, and each node with parts gets a placeholder child that BeforeExpand replaces with nodes
 * from ChildNodeInfos. Every node's Tag is an HL7NodeInfo whose MsgIndex addresses an element of
 * EditorHL7Message, so node texts, edits through UpdateNodeValue and the help pane all read the
 * message through that index. Selecting a node calls scripts in the help page with definitions
 * from HL7Fields.txt. The find dialog and macro windows are owned by this form, and the log pane
 * records what was opened and run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QuickViewHL7.DBSetup;

namespace QuickViewHL7
{
    /// <summary>
    /// The main window: the message tree, the contextual help pane and the log.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Tag of the dummy child that gives a node not yet built its expand glyph; BeforeExpand
        /// compares the child's tag text against it.
        /// </summary>
        private const string Placeholder = "<placeholder>";

#region windows Form designer stuff

        private System.Windows.Forms.MenuStrip menuMain;
        private System.Windows.Forms.ToolStripMenuItem menuFile;
        private System.Windows.Forms.ToolStripMenuItem menuOpen;
        private System.Windows.Forms.ToolStripMenuItem menuExit;
        private System.Windows.Forms.ToolStripMenuItem menuEdit;
        private System.Windows.Forms.ToolStripMenuItem menuFind;
        private System.Windows.Forms.ToolStripMenuItem menuFindNext;
        private System.Windows.Forms.ToolStripMenuItem menuMacros;
        private System.Windows.Forms.ToolStripMenuItem menuRunMacro;
        private System.Windows.Forms.SplitContainer splitMain;
        private System.Windows.Forms.SplitContainer splitDetail;
        private System.Windows.Forms.TreeView treeMessage;
        private System.Windows.Forms.WebBrowser browserHelp;
        private System.Windows.Forms.TextBox textLog;

        /// <summary>
        /// The split containers are added before the menu, so docking, done in reverse z-order,
        /// places the menu at the top first and splitMain fills the rest; splitDetail's horizontal
        /// orientation puts the help page above the log.
        /// </summary>
        private void InitializeComponent() {
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.menuFile = new System.Windows.Forms.ToolStripMenuItem("&File");
            this.menuOpen = new System.Windows.Forms.ToolStripMenuItem("&Open...", null, this.MenuOpenClick);
            this.menuExit = new System.Windows.Forms.ToolStripMenuItem("E&xit", null, this.MenuExitClick);
            this.menuEdit = new System.Windows.Forms.ToolStripMenuItem("&Edit");
            this.menuFind = new System.Windows.Forms.ToolStripMenuItem("&Find/Replace...", null, this.MenuFindClick);
            this.menuFindNext = new System.Windows.Forms.ToolStripMenuItem("Find &Next", null, this.MenuFindNextClick);
            this.menuMacros = new System.Windows.Forms.ToolStripMenuItem("&Macros");
            this.menuRunMacro = new System.Windows.Forms.ToolStripMenuItem("&Run Macro...", null, this.MenuRunMacroClick);
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.splitDetail = new System.Windows.Forms.SplitContainer();
            this.treeMessage = new System.Windows.Forms.TreeView();
            this.browserHelp = new System.Windows.Forms.WebBrowser();
            this.textLog = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // menuMain
            // 
            this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuOpen, this.menuExit });
            this.menuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuFind, this.menuFindNext });
            this.menuMacros.DropDownItems.Add(this.menuRunMacro);
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuFile, this.menuEdit, this.menuMacros });
            this.menuMain.Name = "menuMain";
            this.menuOpen.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
            this.menuFind.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F;
            this.menuFindNext.ShortcutKeys = System.Windows.Forms.Keys.F3;
            // 
            // treeMessage
            // 
            this.treeMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeMessage.HideSelection = false;
            this.treeMessage.Name = "treeMessage";
            this.treeMessage.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeMessageBeforeExpand);
            this.treeMessage.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeMessageAfterSelect);
            // 
            // browserHelp
            // 
            this.browserHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browserHelp.Name = "browserHelp";
            // 
            // textLog
            // 
            this.textLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textLog.Multiline = true;
            this.textLog.ReadOnly = true;
            this.textLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textLog.Name = "textLog";
            // 
            // splitDetail
            // 
            this.splitDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitDetail.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitDetail.Panel1.Controls.Add(this.browserHelp);
            this.splitDetail.Panel2.Controls.Add(this.textLog);
            this.splitDetail.Name = "splitDetail";
            // 
            // splitMain
            // 
            this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMain.Panel1.Controls.Add(this.treeMessage);
            this.splitMain.Panel2.Controls.Add(this.splitDetail);
            this.splitMain.Name = "splitMain";
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.splitMain);
            this.Controls.Add(this.menuMain);
            this.MainMenuStrip = this.menuMain;
            this.Name = "MainForm";
            this.Text = "HL7 Quick View";
            this.ResumeLayout(false);
            this.PerformLayout();
            this.splitMain.SplitterDistance = 360;
            this.splitDetail.SplitterDistance = 380;
        }

#endregion

        /// <summary>
        /// Null until OpenMessage runs; each tree node's MsgIndex points into this message, so it
        /// must not be replaced without rebuilding the tree.
        /// </summary>
        public HL7Message EditorHL7Message;
        /// <summary>
        /// One find dialog, created on first use and again once closing has disposed it.
        /// </summary>
        private FindReplaceOpts _findDialog;
        /// <summary>
        /// Reads HL7Fields.txt when the form is constructed; File.ReadAllLines throws if the file
        /// is missing, so the form cannot be built without it.
        /// </summary>
        private readonly HL7Definitions _definitions = new HL7Definitions();

        public MainForm()
        {
            InitializeComponent();
            // Reads the active profile, so the settings must be loaded before the form is built,
            // as Program.Main does.
            menuMacros.Visible = AppConfig.Instance.ActiveProfile.EnableMacros;
            // AfterSelect later calls ShowSegment, ShowField and ShowComponent by name in this
            // page.
            browserHelp.DocumentText = new ContextualHelp().DefaultTemplate();
        }

        /// <summary>
        /// The tests read the current find hit from this tree's selected node.
        /// </summary>
        public TreeView EditorTreeView
        {
            get { return treeMessage; }
        }

        public void LogThis(string line)
        {
            textLog.AppendText(line + Environment.NewLine);
        }

        /// <summary>
        /// Reads the message file and shows one node a segment, the first one expanded.
        /// </summary>
        public void OpenMessage(string path)
        {
            EditorHL7Message = new HL7Message(File.ReadAllText(path));
            Text = "HL7 Quick View - " + Path.GetFileName(path);
            var segments = new List<HL7NodeInfo>();
            // Counts segments by asking for each one whole (field -1) until GetElement returns
            // null past the last; a file with no non-empty lines gives no nodes.
            for (int seg = 0; EditorHL7Message.GetElement(new HL7Index(seg, -1, -1, -1)) != null; seg++)
                segments.Add(NewNodeInfo(HL7NodeType.HL7Segment, new HL7Index(seg, -1, -1, -1)));
            treeMessage.BeginUpdate();
            treeMessage.Nodes.Clear();
            AddNodes(treeMessage.Nodes, segments);
            // Building the first segment's fields before Expand leaves it no placeholder, so the
            // BeforeExpand handler does not build them a second time.
            if (treeMessage.Nodes.Count > 0)
            {
                PopulateNodeChildren(treeMessage.Nodes[0]);
                treeMessage.Nodes[0].Expand();
            }
            treeMessage.EndUpdate();
            LogThis("Opened " + path);
        }

        /// <summary>
        /// Replaces the node's children, placeholder or built, with nodes built from the message.
        /// </summary>
        public void PopulateNodeChildren(TreeNode node)
        {
            // Clearing drops any grandchildren already built; the new children come back
            // collapsed, with placeholders where they have parts. The node's Tag must be an
            // HL7NodeInfo, so this is not for placeholder nodes.
            node.Nodes.Clear();
            AddNodes(node.Nodes, ChildNodeInfos((HL7NodeInfo)node.Tag));
        }

        /// <summary>
        /// Changes the element, shows the new text on the built nodes of its segment and builds the
        /// element's node's children again; the selection stays where it is.
        /// </summary>
        public void UpdateNodeValue(HL7Index index, string value)
        {
            EditorHL7Message.SetElement(index, value);
            // Top-level nodes match segments one to one, as OpenMessage adds them in order, so the
            // segment index picks the node.
            TreeNode segmentNode = treeMessage.Nodes[index.SegmentIdx];
            // FindNode searches only nodes already built; when the element's node was never built
            // it returns null and only texts are refreshed. Ancestors keep their child lists even
            // when the new value adds or removes separators.
            TreeNode node = FindNode(segmentNode, index);
            if (node != null) PopulateNodeChildren(node);
            // The whole segment is refreshed because a changed component also changes its field's
            // text: setting 2.5.1 to ROE turns the field node into 2.5 ROE^JOHN.
            RefreshNodeText(segmentNode);
        }

        public void RunMacro(string path)
        {
            var macro = new MacroDoc(path);
            LogThis(macro.MacroStatus);
            // Only this exact status lets the macro run; with any other the status alone is logged
            // and no window opens.
            if (macro.MacroStatus != "Header ok") return;
            LogThis("Macro: " + macro.MacroName);
            LogThis("Purpose: " + macro.Purpose);
            // Inlining the includes can set a new status, which is logged, but the window still
            // opens with the text returned.
            string text = macro.InsertIncludes();
            if (macro.MacroStatus != "Header ok") LogThis(macro.MacroStatus);
            var window = new Form { Text = macro.MacroName, ClientSize = new System.Drawing.Size(640, 480) };
            window.Controls.Add(new WebBrowser { Dock = DockStyle.Fill, DocumentText = text });
            // Shown modeless and owned by this form, so it appears in OwnedForms and closes with
            // the form.
            window.Show(this);
        }

        public void ShowFindDialog()
        {
            // InitFind runs only for a new dialog, so the profile's most recent search is applied
            // only then; it may be null, as one test sets it.
            if (_findDialog == null || _findDialog.IsDisposed)
            {
                _findDialog = new FindReplaceOpts();
                _findDialog.InitFind(this, AppConfig.Instance.ActiveProfile.MostRecentSearch);
            }
            // Show(this) makes the dialog owned and modeless; it is not shown again while visible,
            // and FocusOnSearch runs either way.
            if (!_findDialog.Visible) _findDialog.Show(this);
            _findDialog.FocusOnSearch();
        }

        public void FindNext()
        {
            // With no live dialog, F3 opens the dialog instead of searching.
            if (_findDialog == null || _findDialog.IsDisposed) ShowFindDialog();
            else _findDialog.DoFindNext();
        }

        private HL7NodeInfo NewNodeInfo(HL7NodeType nodeType, HL7Index index)
        {
            // The segment name is read from the message for every part, so each node of a segment
            // carries that segment's name; MsgIndex replaces HL7NodeInfo's default index.
            return new HL7NodeInfo(nodeType, EditorHL7Message.SegmentName(index.SegmentIdx)) { MsgIndex = index };
        }

        /// <summary>
        /// A segment has fields; a field with repetitions has one node a repetition, otherwise
        /// components, as a repetition has; MSH-1 and MSH-2 hold the separators and have none.
        /// </summary>
        private List<HL7NodeInfo> ChildNodeInfos(HL7NodeInfo info)
        {
            var children = new List<HL7NodeInfo>();
            HL7Index idx = info.MsgIndex;
            // A missing element counts as empty text, which yields no children.
            string value = EditorHL7Message.GetElement(idx) ?? "";
            // Branch order matters: MSH-1 and MSH-2 get no children, because MSH-2 holds the ^ and
            // ~ separators themselves, and a field with ~ splits into repetitions before any ^ is
            // looked at.
            if (info.NodeType == HL7NodeType.HL7Segment)
            {
                for (int fld = 0; EditorHL7Message.GetElement(new HL7Index(idx.SegmentIdx, fld, -1, -1)) != null; fld++)
                    children.Add(NewNodeInfo(HL7NodeType.HL7Field, new HL7Index(idx.SegmentIdx, fld, -1, -1)));
            }
            else if (info.SegmentName == "MSH" && idx.FieldIdx < 2)
            {
            }
            else if (info.NodeType == HL7NodeType.HL7Field && value.Contains("~"))
            {
                // Repetition groupers keep component -1 and carry their repetition number; PID-3
                // 123456^^^HOSP^MR~987654^^^STATE^SS gives r0 and r1.
                for (int rpt = 0; rpt < value.Split('~').Length; rpt++)
                    children.Add(NewNodeInfo(HL7NodeType.HL7RepeatGrouper, new HL7Index(idx.SegmentIdx, idx.FieldIdx, -1, rpt)));
            }
            else if (info.NodeType != HL7NodeType.HL7Component && value.Contains("^"))
            {
                // Plain fields and repetition groupers split at ^, components never do. Numbering
                // starts at 1 because GetElement reads component n at position n-1; RepeatIdx
                // passes on, -1 under a plain field.
                for (int cmp = 1; cmp <= value.Split('^').Length; cmp++)
                    children.Add(NewNodeInfo(HL7NodeType.HL7Component, new HL7Index(idx.SegmentIdx, idx.FieldIdx, cmp, idx.RepeatIdx)));
            }
            return children;
        }

        /// <summary>
        /// Adds a node for each part; one with parts of its own gets a placeholder child, replaced
        /// when it first expands.
        /// </summary>
        private void AddNodes(TreeNodeCollection nodes, List<HL7NodeInfo> infos)
        {
            // ChildNodeInfos runs for every node only to learn whether it has parts, so building
            // one level reads the message one level deeper.
            foreach (HL7NodeInfo info in infos)
            {
                TreeNode node = nodes.Add(NodeText(info));
                node.Tag = info;
                if (ChildNodeInfos(info).Count > 0) node.Nodes.Add(new TreeNode { Tag = Placeholder });
            }
        }

        /// <summary>
        /// Segments show their name; other parts show index text and value, such as 2.5.1 DOE, with
        /// nothing after the space when the element is missing.
        /// </summary>
        private string NodeText(HL7NodeInfo info)
        {
            if (info.NodeType == HL7NodeType.HL7Segment) return info.SegmentName;
            return info.MsgIndex + " " + EditorHL7Message.GetElement(info.MsgIndex);
        }

        private static TreeNode FindNode(TreeNode node, HL7Index index)
        {
            // Depth-first over built nodes, returning the first whose index equals the given one;
            // a placeholder's string Tag ends the search on its branch.
            var info = node.Tag as HL7NodeInfo;
            if (info == null) return null;
            if (info.MsgIndex.Equals(index)) return node;
            foreach (TreeNode child in node.Nodes)
            {
                TreeNode found = FindNode(child, index);
                if (found != null) return found;
            }
            return null;
        }

        private void RefreshNodeText(TreeNode node)
        {
            // Placeholders have no HL7NodeInfo and keep their empty text.
            var info = node.Tag as HL7NodeInfo;
            if (info == null) return;
            node.Text = NodeText(info);
            foreach (TreeNode child in node.Nodes) RefreshNodeText(child);
        }

        private void TreeMessageBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only a node whose sole child is the placeholder is built; nodes already built keep
            // their children and expansion state.
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag.ToString() == Placeholder)
                PopulateNodeChildren(e.Node);
        }

        /// <summary>
        /// Shows the selected part in the help page. Mono's WebBrowser never loads a document, so
        /// there Document stays null and nothing is shown.
        /// </summary>
        private void TreeMessageAfterSelect(object sender, TreeViewEventArgs e)
        {
            var info = e.Node.Tag as HL7NodeInfo;
            HtmlDocument doc = browserHelp.Document;
            // Placeholders and a page without a loaded document are ignored.
            if (info == null || doc == null) return;
            if (info.NodeType == HL7NodeType.HL7Segment)
            {
                // Sequence 0 holds the segment's description; a segment missing from the file gets
                // an empty one, giving, e.g., ZZZ - .
                doc.InvokeScript("ShowSegment", new object[] { info.SegmentName + " - " + _definitions.Lookup(info.SegmentName, 0)[2] });
            }
            else if (info.NodeType == HL7NodeType.HL7Component)
            {
                // Components get no definition lookup; the script receives the node text as shown,
                // e.g. 2.5.1 DOE.
                doc.InvokeScript("ShowComponent", new object[] { e.Node.Text });
            }
            else
            {
                // Fields and repetition groupers both end here. FieldIdx counts from 0 and the
                // definitions from 1, so PID field 4 looks up PID.5, Patient Name.
                int sequence = info.MsgIndex.FieldIdx + 1;
                string[] field = _definitions.Lookup(info.SegmentName, sequence);
                // Columns 3 to 6 are data type, length, optionality and repeats, joined as HTML
                // lines; missing definitions give empty values.
                string specs = string.Format("Data type {0}<br>Length {1}<br>Optionality {2}<br>Repeats {3}", field[3], field[4], field[5], field[6]);
                doc.InvokeScript("ShowField", new object[] { info.SegmentName + "." + sequence, field[2], specs, field[7] });
            }
        }

        private void MenuOpenClick(object sender, EventArgs e)
        {
            // The using disposes the dialog; cancelling opens nothing and keeps the current
            // message.
            using (var dialog = new OpenFileDialog { Title = "Open HL7 Message" })
                if (dialog.ShowDialog(this) == DialogResult.OK) OpenMessage(dialog.FileName);
        }

        private void MenuExitClick(object sender, EventArgs e)
        {
            Close();
        }

        private void MenuFindClick(object sender, EventArgs e)
        {
            ShowFindDialog();
        }

        private void MenuFindNextClick(object sender, EventArgs e)
        {
            FindNext();
        }

        private void MenuRunMacroClick(object sender, EventArgs e)
        {
            // The chosen file goes to RunMacro; cancelling does nothing.
            using (var dialog = new OpenFileDialog { Title = "Run Macro" })
                if (dialog.ShowDialog(this) == DialogResult.OK) RunMacro(dialog.FileName);
        }
    }
}
