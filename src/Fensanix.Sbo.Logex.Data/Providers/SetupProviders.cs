/*
 * Declares four provider classes for the product's setup data: database version, extension
 * registrations, workflows and workflow scripts. The version provider is constructed on an
 * SboConnection, and the other three on a TordeniaDbConnectionSql. Extensions are fetched by a
 * string code, workflows by name and scripts by an int internal key.
 */
using System;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Sbo.Logex.Data.BusinessObjects;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Keeps the warehouse product's database version for the company of the connection.
    /// </summary>
    public class TordeniaDbVersionUpdaterProvider
    {
        public TordeniaDbVersionUpdaterProvider(SboConnection conn)
        {
        }
    }

    /// <summary>
    /// Stores the warehouse product's extension registrations.
    /// </summary>
    public class TordeniaExtensionProvider
    {
        public TordeniaExtensionProvider(TordeniaDbConnectionSql conn)
        {
        }

        public TordeniaExtension GetBO(string code)
        {
            throw new NotImplementedException();
        }

        public TordeniaExtension GetNewBO()
        {
            throw new NotImplementedException();
        }

        public void AddBO(TordeniaExtension bo)
        {
            throw new NotImplementedException();
        }

        public void UpdateBO(TordeniaExtension bo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reads the warehouse product's workflows.
    /// </summary>
    public class TordeniaWorkflowProvider
    {
        public TordeniaWorkflowProvider(TordeniaDbConnectionSql conn)
        {
        }

        public TordeniaWorkflow GetWorkflowByName(string name)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Stores the warehouse product's workflow scripts.
    /// </summary>
    public class TordeniaWorkflowScriptProvider
    {
        public TordeniaWorkflowScriptProvider(TordeniaDbConnectionSql conn)
        {
        }

        public TordeniaWorkflowScript GetNewBO()
        {
            throw new NotImplementedException();
        }

        public TordeniaWorkflowScript GetBO(int internalKey)
        {
            throw new NotImplementedException();
        }

        public void AddBO(TordeniaWorkflowScript bo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Besides the script and the path of a source file, this takes a connection of its own,
        /// apart from the one given to the constructor.
        /// </summary>
        public void UpdateSourceFromFileAndCompile(TordeniaWorkflowScript bo, string sourceFilePath, TordeniaDbConnectionSql conn)
        {
            throw new NotImplementedException();
        }
    }
}
