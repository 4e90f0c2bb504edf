// Stand-in for the framework's notification service host: where the service takes a change of an
// ERP object from its queue, this program takes the object type and key columns from its command
// line (e.g. "17 DocEntry=5"), builds the queue message and runs the action its App.config names
// for that object type with the company connection string of App.config.
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.SboNotification;
using Fensanix.Foundation.SboNotification.Config;
using Fensanix.Foundation.SboNotification.Messages;

namespace NotificationHost
{
    class Program
    {
        #region Private members

        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        static int Main(string[] args)
        {
            LogProvider.SetConsoleAppender("WARN");
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: NotificationHost.exe <object type> [<key name>=<value> ...]");
                return 1;
            }
            string actionType = ConfigurationManager.AppSettings["Action." + args[0]];
            if (actionType == null)
            {
                Console.WriteLine("No action for object type " + args[0]);
                return 1;
            }
            var msg = new QueueMessage(args[0], args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)).Select(k => new QueueMessageKey(k[0], k.Length > 1 ? k[1] : "")));
            try
            {
                Console.WriteLine("Running " + actionType.Split(',')[0] + " for " + msg.ToXml());
                var action = (INotificationAction)Activator.CreateInstance(Type.GetType(actionType, true));
                action.Execute(new NotificationAction(args[0], actionType), msg, ConfigurationManager.AppSettings["ConnectionString"]);
                Console.WriteLine("Done");
                return 0;
            }
            catch (Exception e)
            {
                s_log.Error("", e);
                return 1;
            }
        }
    }
}
