namespace SybeNix.Main.Requirements.Chapter.Select;

partial class ReqChapterSelectionForm
{
    private System.ComponentModel.IContainer components = null;

    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonCancel;
    private ExtendedControlsLibrary.Skinning.CustomButton.MySimpleButton buttonOK;
    private ReqChapterSelectTreeControl selectedTestUnitsAndCasesControl;
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit useTreeSelectionRadioButton;
    private ExtendedControlsLibrary.Skinning.CustomCheckEdit.MyCheckEdit useListSelectionRadioButton;
    private ReqChapterSelectListControl selectedReqChaptersListFilterControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabControl tabControl;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage testUnitsAndCasesTabPage;
    private ExtendedControlsLibrary.Skinning.CustomTabControl.MyXtraTabPage ReqChaptersListTabPage;
    private DevExpress.XtraBars.BarManager barManager;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarButtonItem buttonMenuImport;
    private DevExpress.XtraBars.BarButtonItem buttonMenuLink;
    private ExtendedControlsLibrary.Specialized.FormBottomPanel formBottomPanel1;
}
