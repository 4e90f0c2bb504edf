// Working replacement for the vendor framework's notification service types.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Fensanix.Foundation.SboNotification.Config;
using Fensanix.Foundation.SboNotification.Messages;

namespace Fensanix.Foundation.SboNotification
{
    /// <summary>
    /// An action the notification service runs for a changed object.
    /// </summary>
    public interface INotificationAction
    {
        void Execute(NotificationAction action, QueueMessage msg, string connStrSbo);
    }
}

namespace Fensanix.Foundation.SboNotification.Config
{
    /// <summary>
    /// The configured action: the object type it is run for and the class that runs.
    /// </summary>
    public class NotificationAction
    {
        public NotificationAction(string objectType, string actionType)
        {
            ObjectType = objectType;
            ActionType = actionType;
        }

        public string ObjectType { get; private set; }

        public string ActionType { get; private set; }
    }
}

namespace Fensanix.Foundation.SboNotification.Messages
{
    /// <summary>
    /// One key column of the changed object.
    /// </summary>
    public class QueueMessageKey
    {
        public QueueMessageKey(string keyName, string keyValue)
        {
            KeyName = keyName;
            KeyValue = keyValue;
        }

        public string KeyName { get; private set; }

        public string KeyValue { get; private set; }
    }

    /// <summary>
    /// The message of a change: the object type and the key of the object.
    /// </summary>
    public class QueueMessage
    {
        public QueueMessage(string objectType, IEnumerable<QueueMessageKey> keyColumns)
        {
            ObjectType = objectType;
            KeyColumns = keyColumns.ToList();
        }

        public string ObjectType { get; private set; }

        public IEnumerable<QueueMessageKey> KeyColumns { get; private set; }

        public string ToXml()
        {
            return new XElement("QueueMessage", new XAttribute("ObjectType", ObjectType),
                KeyColumns.Select(k => new XElement("Key", new XAttribute("Name", k.KeyName), k.KeyValue))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
