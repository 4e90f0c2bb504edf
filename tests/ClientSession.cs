using System.Collections.Generic;
using System.IO;
using SboClient;

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// The client stand-in with the add-on's plug-in, driven by typed commands as a user does.
    /// </summary>
    public class ClientSession
    {
        private readonly StringWriter m_output = new StringWriter();
        private readonly Queue<string> m_answers = new Queue<string>();
        private int m_read;

        public ClientSession()
        {
            CompanyDb.Open().Dispose();
            Client = new Client(CompanyDb.CONNECTION_STRING, "Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.TordeniaEvdeDexAddOnPlugin, Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin", m_output,
                () => m_answers.Count > 0 ? m_answers.Dequeue() : null);
            m_read = m_output.ToString().Length;
        }

        public Client Client { get; private set; }

        /// <summary>
        /// The answers message boxes get, in turn.
        /// </summary>
        public ClientSession Answer(params string[] answers)
        {
            foreach (string answer in answers)
            {
                m_answers.Enqueue(answer);
            }
            return this;
        }

        /// <summary>
        /// Runs the commands and returns what the client printed for them.
        /// </summary>
        public string Run(params string[] commands)
        {
            foreach (string command in commands)
            {
                Client.Execute(command);
            }
            string output = m_output.ToString();
            string result = output.Substring(m_read);
            m_read = output.Length;
            return result;
        }
    }
}
