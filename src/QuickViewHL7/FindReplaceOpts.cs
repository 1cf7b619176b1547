/*
 * Runs a search-and-replace dialog over the HL7 message tree of a MainForm. InitFind links the
 * dialog to the main form and loads a copy of a saved SearchContext into the recent-term combos
 * and checkboxes. Every Find or Replace first runs SaveContext, which moves the typed terms to the
 * front of the recent lists and stores the context in the active config profile. FindNext then
 * walks the tree from the selected node with the recursive ScanBranch, compares the search text
 * with each node's message element and selects the first hit, wrapping to the top once. DoReplace
 * rewrites the first hit inside the selected node through the main form and then moves on with
 * FindNext.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QuickViewHL7
{
    /// <summary>
    /// The find and replace paths share state: search settings live in ThisContext and the main
    /// form link in _parentForm. FindNext shows a message and stops when _parentForm is null, so
    /// InitFind must run before a search can happen.
    /// </summary>
    public class FindReplaceOpts : Form
    {
        private enum FindAction
        {
            FindOnly,
            Replacement
        }
        
#region windows Form designer stuff

        private System.Windows.Forms.ComboBox comboMRUReplace;
        private System.Windows.Forms.ComboBox comboMRUSearch;
        private System.Windows.Forms.CheckBox checkRegex;
        private System.Windows.Forms.CheckBox checkCase;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnReplace;
        private System.Windows.Forms.Button btnFind;
        private System.Windows.Forms.Label lblReplace;
        private System.Windows.Forms.Label lblWhat;
        
        /// <summary>
        /// Rebuilt on every FindNext. It maps a node type to whether ScanBranch may step into that
        /// node's children after a hit; types that are not in it are never entered.
        /// </summary>
        private Dictionary<HL7NodeType, Boolean> _DescentFilter;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent() {
            this.lblWhat = new System.Windows.Forms.Label();
            this.lblReplace = new System.Windows.Forms.Label();
            this.btnFind = new System.Windows.Forms.Button();
            this.btnReplace = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.checkCase = new System.Windows.Forms.CheckBox();
            this.checkRegex = new System.Windows.Forms.CheckBox();
            this.comboMRUSearch = new System.Windows.Forms.ComboBox();
            this.comboMRUReplace = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // lblWhat
            // 
            this.lblWhat.Location = new System.Drawing.Point(12, 17);
            this.lblWhat.Name = "lblWhat";
            this.lblWhat.Size = new System.Drawing.Size(78, 23);
            this.lblWhat.TabIndex = 1;
            this.lblWhat.Text = "&Find what";
            // 
            // lblReplace
            // 
            this.lblReplace.Location = new System.Drawing.Point(12, 46);
            this.lblReplace.Name = "lblReplace";
            this.lblReplace.Size = new System.Drawing.Size(78, 23);
            this.lblReplace.TabIndex = 3;
            this.lblReplace.Text = "Rep&lace with";
            // 
            // btnFind
            // 
            this.btnFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFind.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnFind.Location = new System.Drawing.Point(347, 12);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(75, 23);
            this.btnFind.TabIndex = 5;
            this.btnFind.Text = "Find &Next";
            this.btnFind.UseVisualStyleBackColor = true;
            this.btnFind.Click += new System.EventHandler(this.BtnFindClick);
            // 
            // btnReplace
            // 
            this.btnReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReplace.Location = new System.Drawing.Point(347, 41);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new System.Drawing.Size(75, 23);
            this.btnReplace.TabIndex = 6;
            this.btnReplace.Text = "&Replace";
            this.btnReplace.UseVisualStyleBackColor = true;
            this.btnReplace.Click += new System.EventHandler(this.BtnReplaceClick);            
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(347, 97);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.BtnCloseClick);            

            // 
            // checkCase
            // 
            this.checkCase.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
                                        | System.Windows.Forms.AnchorStyles.Left)));
            this.checkCase.Location = new System.Drawing.Point(96, 97);
            this.checkCase.Name = "checkCase";
            this.checkCase.Size = new System.Drawing.Size(98, 24);
            this.checkCase.TabIndex = 8;
            this.checkCase.Text = "Match &case";
            this.checkCase.UseVisualStyleBackColor = true;
            // 
            // checkRegex
            // 
            this.checkRegex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
                                        | System.Windows.Forms.AnchorStyles.Left)));
            this.checkRegex.Enabled = false;
            this.checkRegex.Location = new System.Drawing.Point(200, 97);
            this.checkRegex.Name = "checkRegex";
            this.checkRegex.Size = new System.Drawing.Size(126, 24);
            this.checkRegex.TabIndex = 9;
            this.checkRegex.Text = "Regular e&xpression";
            this.checkRegex.UseVisualStyleBackColor = true;
            // 
            // comboMRUSearch
            // 
            this.comboMRUSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboMRUSearch.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboMRUSearch.FormattingEnabled = true;
            this.comboMRUSearch.Location = new System.Drawing.Point(96, 14);
            this.comboMRUSearch.Name = "comboMRUSearch";
            this.comboMRUSearch.Size = new System.Drawing.Size(245, 21);
            this.comboMRUSearch.TabIndex = 10;
            // 
            // comboMRUReplace
            // 
            this.comboMRUReplace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboMRUReplace.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboMRUReplace.FormattingEnabled = true;
            this.comboMRUReplace.Location = new System.Drawing.Point(96, 43);
            this.comboMRUReplace.Name = "comboMRUReplace";
            this.comboMRUReplace.Size = new System.Drawing.Size(245, 21);
            this.comboMRUReplace.TabIndex = 11;
            // 
            // FindReplaceOpts
            // 
            this.AcceptButton = this.btnFind;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(434, 154);
            this.ControlBox = false;
            this.Controls.Add(this.comboMRUReplace);
            this.Controls.Add(this.comboMRUSearch);
            this.Controls.Add(this.checkRegex);
            this.Controls.Add(this.checkCase);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnReplace);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.lblReplace);
            this.Controls.Add(this.lblWhat);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MinimumSize = new System.Drawing.Size(440, 160);
            this.Name = "FindReplaceOpts";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Search and Replace";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FindReplaceOptsFormClosing);
            this.Load += new System.EventHandler(this.FindReplaceOptsLoad);
            this.ResumeLayout(false);

        }

        

#endregion
        
        /// <summary>
        /// Stays null until InitFind receives a context or SaveContext creates one. InitFind stores
        /// the result of the caller's Copy(), not the caller's instance.
        /// </summary>
        public SearchContext ThisContext;
        /// <summary>
        /// Set by InitFind and cleared when the form closes. The Close button only hides the form,
        /// so this link stays set and a hidden dialog can still search.
        /// </summary>
        private MainForm _parentForm;

        public FindReplaceOpts()
        {
            InitializeComponent();
            // KeyPreview lets the form see key releases while a combo or button has focus, so F3
            // repeats the search from anywhere in the dialog.
            this.KeyPreview = true;
            this.KeyUp += new KeyEventHandler(this.KeyEvent);
        }

        /// <summary>
        /// Takes the main form and an optional saved context. When the context is null, any
        /// existing ThisContext is kept and its values are loaded into the controls again.
        /// </summary>
        public void InitFind(MainForm parentForm, SearchContext appFindContext)
        {
            this._parentForm = parentForm;

            if (appFindContext != null)
                ThisContext = appFindContext.Copy();

            if (ThisContext != null)
            {
                // A list is replaced only when the saved list has items; a null or empty list
                // leaves the combo's current items as they are.
                if (ThisContext.RecentSearches != null && ThisContext.RecentSearches.Count > 0)
                {
                    comboMRUSearch.Items.Clear();
                    comboMRUSearch.Items.AddRange(ThisContext.RecentSearches.ToArray());
                }
                if (ThisContext.RecentReplaces != null && ThisContext.RecentReplaces.Count > 0)
                {
                    comboMRUReplace.Items.Clear();
                    comboMRUReplace.Items.AddRange(ThisContext.RecentReplaces.ToArray());
                }
                checkCase.Checked = ThisContext.MatchCase;
                checkRegex.Checked = ThisContext.UseRegex;
            }
            comboMRUSearch.Focus();
        }

        private void FindReplaceOptsFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Drops the link so a closed dialog no longer reaches the main form; a later FindNext
            // without InitFind shows a message and stops.
            this._parentForm = null;
        }
        
        private void KeyEvent(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F3)
                FindNext();            
        }

        public bool MatchCase
        {
            get { return checkCase.Checked; }
            set { checkCase.Checked = value; }
        }

        public bool UseRegex
        {
            get { return checkRegex.Checked; }
            set { checkRegex.Checked = value; }
        }

        /// <summary>
        /// The getter builds a fresh list of the items' ToString values on each call, so editing
        /// the returned list does not change the combo. The setter ignores null or empty input and
        /// keeps the existing items.
        /// </summary>
        public List<string> MRUSearches
        {
            get
            {
                if (comboMRUSearch.Items.Count > 0)
                {
                    List<string> retItems = new List<string>();
                    foreach (Object item in comboMRUSearch.Items)
                        retItems.Add(item.ToString());
                    return retItems;
                }
                return new List<string>();
            }
            set
            {
                if (value != null && value.Count > 0)
                {
                    comboMRUSearch.Items.Clear();
                    comboMRUSearch.Items.AddRange(value.ToArray());
                }
            }
        }

        /// <summary>
        /// Follows the same rules as MRUSearches, for the replacement combo.
        /// </summary>
        public List<string> MRUReplaces
        {
            get
            {
                if (comboMRUReplace.Items.Count > 0)
                {
                    List<string> retItems = new List<string>();
                    foreach (Object item in comboMRUReplace.Items)
                        retItems.Add(item.ToString());
                    return retItems;
                }
                return new List<string>();
            }
            set
            {
                if (value != null && value.Count > 0)
                {
                    comboMRUReplace.Items.Clear();
                    comboMRUReplace.Items.AddRange(value.ToArray());
                }
            }
        }

        /// <summary>
        /// Lets the caller repeat the search. Like the Find button and F3, it goes through FindNext
        /// and so saves the context first.
        /// </summary>
        public void DoFindNext()
        {
            FindNext();
        }

        public void FocusOnSearch()
        {
            comboMRUSearch.Focus();
        }
        
        private void FindReplaceOptsLoad(object sender, EventArgs e)
        {
            comboMRUSearch.Focus();
        }
        
        void BtnFindClick(object sender, EventArgs e)
        {
            FindNext();
        }
        
        void BtnReplaceClick(object sender, EventArgs e)
        {
            DoReplace();
        }
        
        void BtnCloseClick(object sender, EventArgs e)
        {
            // Hides the form instead of closing it, so the instance, its recent lists and its
            // _parentForm link remain for the next time it is shown.
            this.Hide();
        }
        
        /// <summary>
        /// Copies the dialog's terms and options into ThisContext, creating it when it is absent.
        /// It then stores a Copy() in the active profile and calls SaveConfig, so every search and
        /// every replace writes the configuration.
        /// </summary>
        private void SaveContext() 
        {
            if (ThisContext == null)
            {
                ThisContext = new SearchContext();
            }
            ThisContext.SearchString = comboMRUSearch.Text;
            ThisContext.ReplaceValue = comboMRUReplace.Text;
            // Moves the term to the front of the recent list. Example: items [a, b, c] and text
            // "c" give index 2, so "c" is removed and reinserted, giving [c, a, b]. Index 0 leaves
            // the list alone, and index -1 inserts a new non-empty term at the front. Items are
            // compared with string Equals, so terms that differ only in case count as different
            // terms.
            int hitIndex = comboMRUSearch.Items.IndexOf(ThisContext.SearchString);
            if (hitIndex > 0)
                comboMRUSearch.Items.RemoveAt(hitIndex);
            if (hitIndex != 0 && !string.IsNullOrEmpty(ThisContext.SearchString))
                comboMRUSearch.Items.Insert(0, ThisContext.SearchString);

            hitIndex = comboMRUReplace.Items.IndexOf(ThisContext.ReplaceValue);
            if (hitIndex > 0)
                comboMRUReplace.Items.RemoveAt(hitIndex);
            if (hitIndex != 0 && !string.IsNullOrEmpty(ThisContext.ReplaceValue))
                comboMRUReplace.Items.Insert(0, ThisContext.ReplaceValue);
            
            // Only the first ten terms go into the context; the combo itself keeps every item it
            // holds.
            if (MRUSearches.Count > 10)
                ThisContext.RecentSearches = MRUSearches.GetRange(0, 10);
            else
                ThisContext.RecentSearches = MRUSearches;
            
            if (MRUReplaces.Count > 10)
                ThisContext.RecentReplaces = MRUReplaces.GetRange(0, 10);
            else
                ThisContext.RecentReplaces = MRUReplaces;
            
            ThisContext.MatchCase = checkCase.Checked;
            ThisContext.UseRegex = checkRegex.Checked;
            
            ConfigProfile prof = AppConfig.Instance.ActiveProfile;
            prof.MostRecentSearch = ThisContext.Copy();
            
            AppConfig.Instance.SaveConfig("");
        }

        /// <summary>
        /// Saves the context and checks the main form, the tree, the message and the search string;
        /// an empty tree or an empty search returns without a message. It then builds the descent
        /// filter and scans the tree.
        /// </summary>
        private void FindNext()
        {
            SaveContext();
            if (this._parentForm == null)
            {
                MessageBox.Show("Parent form reference is null", "Unable to comply", MessageBoxButtons.OK);
                return;
            }
            TreeView tview = this._parentForm.EditorTreeView;
            if (tview == null)
            {
                MessageBox.Show("Parent form TreeView reference is null", "Unable to comply", MessageBoxButtons.OK);
                return;
            }
            if (tview.Nodes.Count < 1)
                return;

            if (_parentForm.EditorHL7Message == null)
            {
                MessageBox.Show("_parentForm.EditorHL7Message is null", "Unable to comply", MessageBoxButtons.OK);
                return;
            } 
            if (this.ThisContext == null) {
                MessageBox.Show("ThisContext is null", "Unable to comply", MessageBoxButtons.OK);
                return;
            }
            if (string.IsNullOrEmpty(this.ThisContext.SearchString))
                return;
            
            // in the case that the search string includes seperators,
            // we do not want to descend into tree nodes that have child nodes
            this._DescentFilter = new Dictionary<HL7NodeType, bool>();
            // Example: for "PID|3" the HL7Segment entry is false, so a segment whose element
            // contains the text is selected itself. For "Smith" the entry is true, so the scan
            // steps into that segment's fields instead.
            _DescentFilter.Add(HL7NodeType.HL7Segment, (ThisContext.SearchString.IndexOf("|", StringComparison.Ordinal) < 0));
            _DescentFilter.Add(HL7NodeType.HL7Field, (ThisContext.SearchString.IndexOf("^", StringComparison.Ordinal) < 0));
            _DescentFilter.Add(HL7NodeType.HL7RepeatGrouper, (ThisContext.SearchString.IndexOf("~", StringComparison.Ordinal) < 0));
            
            // With nothing selected, the scan starts at the first child of the first root node, or
            // at that root when it has no children.
            if (tview.SelectedNode == null) {
                if (tview.Nodes[0].Nodes.Count > 0)
                    this.SelectTreeNode(tview.Nodes[0].FirstNode, false);
                else 
                    this.SelectTreeNode(tview.Nodes[0], false);
            }
            // we'll repeat this through the tree, once from here and once from the top
            int maxTreeCycles = 0; 

            // ScanBranch lowers this by one on each nested call, so one pass visits at most 10,000
            // nodes before it returns "ranAway".
            int maxCalls = 10000;
            // Pass one scans from the current selection and pass two from the top. On "found" or
            // "ranAway", maxTreeCycles is set to 9; the increment below raises it to 10, which
            // ends the loop.
            while (maxTreeCycles < 2)
            {
                TreeNode currentNode = tview.SelectedNode;
                if (currentNode.Tag.ToString() == "<placeholder>")
                    throw new Exception("Find hit an unexpanded tree node");
                
                // The path of the node selected at the start is passed as startPath, so a hit on
                // that node is skipped and the search moves past it.
                string retVal = this.ScanBranch(currentNode, maxCalls, currentNode.FullPath);

                if (retVal == "treeEnd")
                {
                    Console.WriteLine("Find reached end of tree");
                }
                else if (retVal == "found")
                {
                    maxTreeCycles = 9;
                }
                else if (retVal == "ranAway")
                {
                    this._parentForm.LogThis("Find aborting; recursive search ran past 10,000 calls");
                    maxTreeCycles = 9;
                }
                else
                {
                    Console.WriteLine("No match found");
                }
                
                maxTreeCycles += 1;
                // The selection moves to the top before pass two, so a search with no hit leaves
                // the top node selected. Pass two keeps the original startPath, so the node that
                // was selected when Find began is skipped again even if it is the only match.
                if (maxTreeCycles < 2)
                {
                    if (tview.Nodes[0].Nodes.Count > 0)
                        this.SelectTreeNode(tview.Nodes[0].FirstNode, false);
                    else 
                        this.SelectTreeNode(tview.Nodes[0], false);
                }
            }
            // Writes the saved search text back into the edit box after the scan and the
            // recent-list changes.
            comboMRUSearch.Text = ThisContext.SearchString;
        }

        /// <summary>
        /// Checks one node and then recurses to the next. On a hit away from startPath it either
        /// descends into the first child, when the filter allows, or selects the node and returns
        /// "found". Otherwise it moves to the next sibling, or climbs to a parent's next sibling.
        /// It returns "ranAway" when maxCalls runs out and "treeEnd" when it finds no next node.
        /// </summary>
        private string ScanBranch(TreeNode currentNode, int maxCalls, string startPath)
        {
            // recursive calls are used inside this function to descend the tree hierarchy
            
            if (maxCalls < 1)
                return "ranAway";
            
            if (currentNode.Text == "-------------------------") {
                // this item needs to be fixed up - here we're dealing with a newly created
                // instance of an HL7Message, which was NOT set up with the metadata to allow
                // a later Save outside an associated file-source.
                currentNode.Tag = new HL7NodeInfo(HL7NodeType.HL7Segment, "MSH");
            }
            HL7NodeInfo nodeInfo = (HL7NodeInfo)currentNode.Tag;
            // The comparison uses the message element at MsgIndex, not the text shown on the node.
            string strval = _parentForm.EditorHL7Message.GetElement(nodeInfo.MsgIndex);
            if (strval == null) strval = "";

            if (checkRegex.Checked)
            {
                throw new Exception("Regex find not implemented yet.");
            }
            // MatchCase selects an ordinal comparison; otherwise the comparison is ordinal but
            // ignores case, so "pid" matches "PID".
            int hitIndex = strval.IndexOf(ThisContext.SearchString, ThisContext.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);

            if (hitIndex > -1)
            {
                // select the node only if it is not the starting position
                
                if (!currentNode.FullPath.Equals(startPath, StringComparison.Ordinal))
                {
                    if (currentNode.Nodes.Count > 0 && this._DescentFilter.ContainsKey(nodeInfo.NodeType) 
                        && _DescentFilter[nodeInfo.NodeType])
                    {                
                        // A single "<placeholder>" child marks a branch that has not been loaded.
                        // The node goes to PopulateNodeChildren before the scan enters Nodes[0].
                        if (currentNode.Nodes.Count == 1 && currentNode.Nodes[0].Tag.ToString() == "<placeholder>")
                            _parentForm.PopulateNodeChildren(currentNode);
                        
                        // The scan of the child carries on through that child's siblings and
                        // ancestors, so its result is the result for the rest of the pass.
                        return ScanBranch(currentNode.Nodes[0], maxCalls - 1, startPath);
                    }
                    else
                    {
                        SelectTreeNode(currentNode);
                        return "found";
                    }
                }
            }
            
            // Because of the pre-decrement, the loop runs at most four times. It checks NextNode
            // on this node and on up to three ancestors; if none has a next sibling, the pass ends
            // as "treeEnd".
            int maxLevelCtl = 5; // don't try to go way down/up a tree when node is not found
            TreeNode nextNode = null;

            TreeNode nodeWkg = currentNode;
            while (nextNode == null && nodeWkg != null && --maxLevelCtl > 0)
            {
                HL7NodeInfo hl7 = (HL7NodeInfo)nodeWkg.Tag;
                
                // try the next node at this level
                if (nodeWkg.NextNode != null)
                {
                    nextNode = nodeWkg.NextNode;
                    // if we are closing a segment, close it so it doesn't take up lots of space; we do
                    // not close fields, as the cost is undetermined of looping through for more searches
                    if (hl7.NodeType == HL7NodeType.HL7Segment && nodeWkg.IsExpanded) nodeWkg.Collapse();
                    
                    break; 
                }
                // try further up the tree
                if (nodeWkg.Parent == null)
                {
                    // The top of the tree was reached with no sibling left, so the pass ends as
                    // "treeEnd".
                    nodeWkg = null;
                    break; 
                }
                nodeWkg = nodeWkg.Parent;
            }
            if (nextNode != null)
            {
                return ScanBranch(nextNode, maxCalls - 1, startPath);
            }

            // otherwise, we ran through the end of the tree
            return "treeEnd"; 
        }

        /// <summary>
        /// Changes the selection only when the node is not already selected; EnsureVisible expands
        /// the node's parents and scrolls it into view. Every call here passes false for
        /// expandChildren.
        /// </summary>
        void SelectTreeNode(TreeNode nodeToSelect, bool expandChildren = false)
        {   
            if (nodeToSelect != null)
            {
                if (!nodeToSelect.IsSelected)
                {
                    _parentForm.EditorTreeView.SelectedNode = nodeToSelect;
                    nodeToSelect.EnsureVisible();
                    if (expandChildren && !nodeToSelect.IsExpanded)
                    {
                        nodeToSelect.Expand();
                    }
                }
            }
        }
        
        private void DoReplace() {
            // The typed terms are saved first, so the search is the one now in the dialog and
            // ThisContext exists even when the dialog started without a saved search.
            SaveContext();
            if (string.IsNullOrEmpty(ThisContext.SearchString))
                return;
            TreeView tview = this._parentForm.EditorTreeView;
            if (tview == null || tview.Nodes.Count < 1)
                return;

            // With no selection there is no node to edit, so this only runs FindNext, which
            // selects the first hit.
            if (tview.SelectedNode == null)
            {
                FindNext();
                return;
            }

            TreeNode workingNode = tview.SelectedNode;
            HL7NodeInfo nodeInfo = (HL7NodeInfo)workingNode.Tag;
            string strval = this._parentForm.EditorHL7Message.GetElement(nodeInfo.MsgIndex);
            if (strval == null) strval = "";
            
            // for now, do match and replace within the selected node
            int hitIndex = strval.IndexOf(ThisContext.SearchString, ThisContext.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            if (hitIndex > -1)
            {
                string newStrVal = "";
                if (hitIndex > 0)
                    newStrVal = strval.Substring(0, hitIndex);
                
                // Only the first hit in the selected node is replaced, with the text now in the
                // dialog, empty or not. Example: "ABC^DEF" with search "C^D" and value "X" gives
                // hitIndex 2 and "AB" + "X" + "EF" = "ABXEF".
                newStrVal = newStrVal + comboMRUReplace.Text + strval.Substring(hitIndex + ThisContext.SearchString.Length);
                // The new value is written through the main form by message index. FindNext then
                // moves the selection past this node, because its path is the startPath.
                _parentForm.UpdateNodeValue(nodeInfo.MsgIndex, newStrVal);
            }
            FindNext();
        }
        
    }

}
