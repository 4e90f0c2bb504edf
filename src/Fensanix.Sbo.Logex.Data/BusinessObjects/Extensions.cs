using Fensanix.Foundation.Data.Sbo.BusinessObjects;

namespace Fensanix.Sbo.Logex.Data.BusinessObjects
{
    /// <summary>
    /// A registered extension class of the warehouse product.
    /// </summary>
    public class TordeniaExtension : SboBusinessObject
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string ExtensionTypeCode { get; set; }

        public string Type { get; set; }
    }

    /// <summary>
    /// A workflow of the warehouse product.
    /// </summary>
    public class TordeniaWorkflow : SboBusinessObject
    {
        public int InternalKey { get; set; }

        public string ObjType { get; set; }
    }

    /// <summary>
    /// A workflow whose steps are a compiled script.
    /// </summary>
    public class TordeniaWorkflowScript : SboBusinessObject
    {
        public string Name { get; set; }

        public string ExecutionType { get; set; }
    }
}
