/*
 * Holds the name of the component sales item view and three of its column names, each as a NAME
 * constant inside a nested class, so the SQL text for them is defined in one place.
 */
namespace Fensanix.Sbo.Logex.EvdeDex.ViewObjects.Definitions.Views
{
    public static class TordeniaComponentSalesItemRBViewDefinition
    {
        public const string NAME = "TORDENIA_RB_COMPONENT_SALES_ITEM_CT";

        public static class Columns
        {
            public static class ComponentLineNum
            {
                public const string NAME = "ComponentLineNum";
            }

            public static class DocEntry
            {
                public const string NAME = "DocEntry";
            }

            public static class SalesItemItemCode
            {
                public const string NAME = "SalesItemItemCode";
            }
        }
    }
}
