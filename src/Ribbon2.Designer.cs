namespace ExcelAddIn1
{
    partial class Ribbon2 : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private System.ComponentModel.IContainer components = null;

        public Ribbon2()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        private void InitializeComponent()
        {
            this.tab1 = this.Factory.CreateRibbonTab();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.GOTool = this.Factory.CreateRibbonToggleButton();
            this.DEGTool = this.Factory.CreateRibbonToggleButton();
            this.tab1.SuspendLayout();
            this.group1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.Groups.Add(this.group1);
            this.tab1.Label = "ExMEGA";
            this.tab1.Name = "Tab1";
            this.tab1.Visible = false;
            // 
            // group1
            // 
            this.group1.Items.Add(this.GOTool);
            this.group1.Items.Add(this.DEGTool);
            this.group1.Label = "Tools";
            this.group1.Name = "group1";
            // 
            // GOTool
            // 
            this.GOTool.Label = "Gene Group";
            this.GOTool.Name = "GOTool";
            this.GOTool.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.GOTool_Click);
            // 
            // DEGTool
            // 
            this.DEGTool.Label = "Analysis";
            this.DEGTool.Name = "DEGTool";
            this.DEGTool.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.DEGTool_Click);
            // 
            // Ribbon2
            // 
            this.Name = "Ribbon2";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tab1);
            this.tab1.ResumeLayout(false);
            this.group1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab tab1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton GOTool;
        internal Microsoft.Office.Tools.Ribbon.RibbonToggleButton DEGTool;
    }
}
