namespace Fensanix.Sbo.Logex.EvdeDex.ViewObjects.Definitions.Views
{
    /// <summary>
    /// Picklists with BOM (WS08) and SO remarks (WS10) not completely picked
    /// </summary>
    public static class TordeniaPicklistsWithBOMNotPickedRBViewDefinition
    {
        /// <summary>
        /// The setup tool loads the script for this view from the resource named after this value,
        /// so renaming it also requires renaming the .sql file.
        /// </summary>
        public const string NAME = "TORDENIA_RB_PICKLIST_WITH_BOM_NOT_PICKED";

        /// <summary>
        /// Names of view columns that callers read.
        /// </summary>
        public static class Columns
        {
            public static class BaseEntry
            {
                public const string NAME = "BaseEntry";
            }

            public static class BaseLine
            {
                public const string NAME = "BaseLine";
            }

            public static class DocEntry
            {
                public const string NAME = "DocEntry";
            }
        }

        // For modifications do: modify view in the database, export it and cut-paste to the view definition file in Resources.
    }
}
