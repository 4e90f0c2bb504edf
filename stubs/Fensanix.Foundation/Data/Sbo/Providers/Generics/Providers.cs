// Working replacement for the vendor framework's data layer: business object and document providers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Generics;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.SqlClient;

namespace Fensanix.Foundation.Data.Sbo.Providers.Generics
{
    /// <summary>
    /// Stores business objects that are one row each, identified by their key column.
    /// </summary>
    public class TordeniaBusinessObjectProvider<T> where T : SboBusinessObject, new()
    {
        public TordeniaBusinessObjectProvider(TordeniaDbConnection conn)
        {
            Connection = conn;
        }

        public TordeniaDbConnection Connection { get; set; }

        public virtual T GetNewBO()
        {
            return new T();
        }

        /// <summary>
        /// The object whose row has the value in the column, or null.
        /// </summary>
        protected T GetBOByColumn(string column, object value)
        {
            return GetBOsByWhereClause(SqlCommandHelper.EscapeColumnName(column) + " = @p0", null, value).FirstOrDefault();
        }

        /// <summary>
        /// The objects whose rows match the where clause, in the given order; values are the where
        /// clause's parameters @p0, @p1, ...
        /// </summary>
        protected List<T> GetBOsByWhereClause(string whereClause, string orderBy, params object[] values)
        {
            return TordeniaInternalBusinessObjectHelper.Select(Connection, typeof(T), whereClause, orderBy, 0, values).Cast<T>().ToList();
        }

        public virtual void AddBO(T bo)
        {
            TordeniaInternalBusinessObjectHelper.Insert(Connection, bo);
            bo.MarkStored();
        }

        public virtual void UpdateBO(T bo)
        {
            TordeniaInternalBusinessObjectHelper.Update(Connection, bo);
            bo.MarkStored();
        }

        public virtual void DeleteBO(T bo)
        {
            TordeniaInternalBusinessObjectHelper.Delete(Connection, bo);
        }
    }

    /// <summary>
    /// Stores documents: the header with DocEntry numbered by the database and Version increased
    /// on each update, and the lines numbered by LineNum within the document. Lines added to or
    /// removed from the document's Lines are inserted or deleted when it is saved.
    /// </summary>
    public class TordeniaBasicDocumentProvider<TDocument, TLine>
        where TDocument : TordeniaBasicDocument<TLine>, new()
        where TLine : TordeniaBasicDocumentLine, new()
    {
        public TordeniaBasicDocumentProvider()
        {
        }

        public TordeniaDbConnection Connection { get; set; }

        /// <summary>
        /// A new open document of the class's object type, without lines.
        /// </summary>
        public virtual TDocument GetNewBO()
        {
            var bo = new TDocument();
            var objectType = (SboObjectTypeAttribute)Attribute.GetCustomAttribute(typeof(TDocument), typeof(SboObjectTypeAttribute));
            bo.ObjType = objectType == null ? null : objectType.ObjectType;
            return bo;
        }

        /// <summary>
        /// The document with its lines, or null when there is none with this DocEntry.
        /// </summary>
        public TDocument GetBO(int docEntry)
        {
            var document = (TDocument)TordeniaInternalBusinessObjectHelper.Select(Connection, typeof(TDocument), SqlCommandHelper.EscapeColumnName("DocEntry") + " = @p0", null, 1, docEntry).FirstOrDefault();
            if (document != null)
            {
                document.LoadDetails(Connection);
                document.MarkStored();
            }
            return document;
        }

        /// <summary>
        /// Stores a new document and its lines; returns the new DocEntry.
        /// </summary>
        public virtual string AddBO(TDocument bo)
        {
            Check(bo, false);
            TordeniaInternalBusinessObjectHelper.Insert(Connection, bo);
            foreach (TLine line in bo.Lines)
            {
                AddNumberedLine(bo, line);
            }
            bo.MarkStored();
            return bo.DocEntry.Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores the header with its version increased and, unless only the header is asked
        /// for, deletes the lines removed since it was read, adds the new ones and updates the
        /// others.
        /// </summary>
        public virtual void UpdateBO(TDocument bo, bool onlyUpdateHeader, bool baseDocumentIsClosing)
        {
            Check(bo, baseDocumentIsClosing);
            bo.Version++;
            TordeniaInternalBusinessObjectHelper.Update(Connection, bo);
            if (!onlyUpdateHeader)
            {
                var stored = (TDocument)bo.SelfCloneForDBUpdate;
                var storedLines = stored == null ? new List<TLine>() : stored.Lines.ToList();
                foreach (TLine line in storedLines.Where(s => !bo.Lines.Any(l => l.LineNum == s.LineNum)))
                {
                    DeleteLine(line);
                }
                foreach (TLine line in bo.Lines)
                {
                    if (line.LineNum.HasValue && storedLines.Any(s => s.LineNum == line.LineNum))
                    {
                        line.Version++;
                        TordeniaInternalBusinessObjectHelper.Update(Connection, line);
                    }
                    else
                    {
                        AddNumberedLine(bo, line);
                    }
                }
            }
            bo.MarkStored();
        }

        /// <summary>
        /// Closes the document and its lines and stores them.
        /// </summary>
        public virtual void CloseDocument(TDocument document)
        {
            document.DocStatus = TordeniaDocumentStatus.Closed;
            foreach (TLine line in document.Lines)
            {
                CloseLine(line);
            }
            UpdateBO(document, false, true);
        }

        /// <summary>
        /// A new line added to the document's lines; it gets its LineNum when the document is
        /// saved.
        /// </summary>
        public TLine GetNewAddedLine(TDocument bo)
        {
            TLine line = GetNewLine(bo, false);
            bo.Lines.Add(line);
            return line;
        }

        /// <summary>
        /// Inserts the line's row.
        /// </summary>
        protected virtual void AddLine(SboBusinessObject bo, TordeniaBusinessObjectLine line)
        {
            TordeniaInternalBusinessObjectHelper.Insert(Connection, line);
        }

        /// <summary>
        /// A new open line of the document, numbered after its last line when autoLineNum is set.
        /// </summary>
        protected virtual TLine GetNewLine(TDocument bo, bool autoLineNum)
        {
            var line = new TLine();
            line.DocEntry = bo.DocEntry;
            if (autoLineNum)
            {
                line.LineNum = NextLineNum(bo);
            }
            return line;
        }

        /// <summary>
        /// Deletes the line's row.
        /// </summary>
        protected virtual void DeleteLine(TordeniaBusinessObjectLine line)
        {
            TordeniaInternalBusinessObjectHelper.Delete(Connection, line);
        }

        protected virtual void CloseLine(TLine line)
        {
            line.LineStatus = TordeniaDocumentStatus.Closed;
        }

        /// <summary>
        /// Adds the errors that keep the document from being stored.
        /// </summary>
        protected virtual void CheckBO(Collection<FensanixError> errors, TDocument bo, bool baseDocumentIsClosing)
        {
        }

        #region Private methods

        private void Check(TDocument bo, bool baseDocumentIsClosing)
        {
            var errors = new Collection<FensanixError>();
            CheckBO(errors, bo, baseDocumentIsClosing);
            if (errors.Count > 0)
            {
                throw new FensanixException(errors[0]);
            }
        }

        private void AddNumberedLine(TDocument bo, TLine line)
        {
            line.DocEntry = bo.DocEntry;
            if (!line.LineNum.HasValue)
            {
                line.LineNum = NextLineNum(bo);
            }
            AddLine(bo, line);
        }

        private int NextLineNum(TDocument bo)
        {
            var stored = (TDocument)bo.SelfCloneForDBUpdate;
            return bo.Lines.Concat(stored == null ? Enumerable.Empty<TLine>() : stored.Lines).Select(l => l.LineNum ?? -1).DefaultIfEmpty(-1).Max() + 1;
        }

        #endregion
    }
}
