// Working replacement for the vendor framework's GUI layer: combo boxes.
using System;
using System.Collections.Generic;
using System.Linq;
using Fensanix.Foundation.Globalization;
using Fensanix.Foundation.SboGui.Controls;

namespace Fensanix.Foundation.SboGui.Controls.ComboBox
{
    /// <summary>
    /// The values a combo box offers, each with its description.
    /// </summary>
    public class SboValidValueCollection
    {
        private readonly List<ValidValue> m_values = new List<ValidValue>();

        public void Clear()
        {
            m_values.Clear();
        }

        public void Add(string value, string description)
        {
            m_values.Add(new ValidValue(value, description));
        }

        public void AddLocalizedDescription(string value, string descriptionKey, Localizer localizer)
        {
            Add(value, localizer.GetText(descriptionKey) ?? descriptionKey);
        }

        public void AddLocalizedDescription(string value, string descriptionKey, Localizer localizer, string defaultDescription)
        {
            Add(value, localizer.GetText(descriptionKey) ?? defaultDescription);
        }

        internal int Count
        {
            get { return m_values.Count; }
        }

        internal ValidValue this[int index]
        {
            get { return m_values[index]; }
        }

        /// <summary>
        /// The valid value, or null when the value is not offered.
        /// </summary>
        internal ValidValue Find(string value)
        {
            return m_values.FirstOrDefault(v => v.Value == value);
        }

        internal class ValidValue : SAPbouiCOM.ValidValue
        {
            public ValidValue(string value, string description)
            {
                Value = value;
                Description = description;
            }

            public string Value { get; private set; }

            public string Description { get; private set; }

            public override string ToString()
            {
                return Value + " " + Description;
            }
        }
    }

    public class SboComboBoxEventArgs : EventArgs
    {
        internal SboComboBoxEventArgs(bool beforeAction)
        {
            BeforeAction = beforeAction;
        }

        public bool BeforeAction { get; private set; }

        public bool Cancel { get; set; }
    }

    public class SboComboBox : SboControl
    {
        private string m_selected;

        public SboComboBox()
        {
            ValidValues = new SboValidValueCollection();
        }

        public SboValidValueCollection ValidValues { get; private set; }

        /// <summary>
        /// The selected valid value; null without a selection.
        /// </summary>
        public SAPbouiCOM.ValidValue Selected
        {
            get { return m_selected == null ? null : ValidValues.Find(m_selected); }
        }

        public string SelectedValue
        {
            get { return Selected == null ? null : Selected.Value; }
        }

        public bool DisplayValidValueDescription { get; set; }

        public event EventHandler<SboComboBoxEventArgs> Select;

        /// <summary>
        /// Selects the value at the index; the Select events are raised.
        /// </summary>
        public void SetSelection(int index)
        {
            RaiseSelect(ValidValues[index].Value);
        }

        /// <summary>
        /// Selects the value; the Select events are raised. Throws when it is not offered.
        /// </summary>
        public void SetSelection(string value)
        {
            if (ValidValues.Find(value) == null)
            {
                throw new ArgumentException("Value not found: " + value, "value");
            }
            RaiseSelect(value);
        }

        /// <summary>
        /// Removes the values and the selection.
        /// </summary>
        public void Clear()
        {
            ValidValues.Clear();
            m_selected = null;
        }

        /// <summary>
        /// The user selects the value, unless the before event cancels it.
        /// </summary>
        public void Choose(string value)
        {
            CheckUsable();
            if (ValidValues.Find(value) == null)
            {
                throw new ArgumentException("Value not offered: " + value, "value");
            }
            if (RaiseSelect(value))
            {
                UserChanged(0);
            }
        }

        private bool RaiseSelect(string value)
        {
            var before = new SboComboBoxEventArgs(true);
            if (Select != null)
            {
                Select(this, before);
            }
            if (before.Cancel)
            {
                return false;
            }
            m_selected = value;
            if (Select != null)
            {
                Select(this, new SboComboBoxEventArgs(false));
            }
            return true;
        }

        internal override string Text
        {
            get { return "= " + Selected + "  {" + string.Join(", ", Enumerable.Range(0, ValidValues.Count).Select(i => ValidValues[i].Value)) + "}"; }
        }
    }
}
