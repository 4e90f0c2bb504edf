// Stand-in for the ERP's UI API interop assembly (SAPbouiCOM): the few interfaces and enums the
// add-on reaches through the framework. The framework replacement (stubs/Fensanix.Foundation)
// implements them over its in-memory forms.
namespace SAPbouiCOM
{
    /// <summary>
    /// The running ERP client.
    /// </summary>
    public interface Application
    {
    }

    /// <summary>
    /// An entry of the client's menu.
    /// </summary>
    public interface MenuItem
    {
        string Image { get; set; }
    }

    public enum BoMenuType
    {
        mt_STRING = 0,
        mt_POPUP = 1
    }

    public interface Form
    {
        FormSettings Settings { get; }
    }

    /// <summary>
    /// Whether a form's user settings can be changed, and for which matrix.
    /// </summary>
    public interface FormSettings
    {
        bool Enabled { get; set; }
        string MatrixUID { get; set; }
    }

    public interface Grid
    {
        CommonSetting CommonSetting { get; }
    }

    public interface CommonSetting
    {
        void SetCellFontStyle(int Row, int Col, BoFontStyle pVal);
    }

    public enum BoFontStyle
    {
        fs_Plain = 0,
        fs_Bold = 1
    }

    public interface GridColumn
    {
        BoGridColumnType Type { get; set; }
    }

    public enum BoGridColumnType
    {
        gct_EditText = 16,
        gct_ComboBox = 113
    }

    public interface DataTable
    {
        object GetValue(object Column, int rowIndex);
    }

    public interface ValidValue
    {
        string Value { get; }
        string Description { get; }
    }
}
