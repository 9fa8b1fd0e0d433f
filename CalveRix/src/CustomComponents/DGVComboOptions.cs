using System.Collections.Generic;
using System.Globalization;

namespace CalveRix.CustomComponents
{
    /// <summary>
    /// Builds the items of a DataGridViewComboBoxCell from enum option texts "n: text":
    /// Name is the option text, Value the number n as float (the type of the parameter value).
    /// </summary>
    public class DGVComboOptions
    {
        public class ComboItem
        {
            public string Name { get; set; }
            public float Value { get; set; }
        }

        private readonly List<string> options;

        public DGVComboOptions(List<string> options)
        {
            this.options = options;
        }

        /// <summary>
        /// Items for the DataSource. An option without a numeric "n:" prefix takes its position.
        /// </summary>
        public object GetOptions()
        {
            List<ComboItem> items = new List<ComboItem>();
            for (int i = 0; i < options.Count; i++)
            {
                string option = options[i];
                float value = i;
                int colon = option.IndexOf(':');
                if (colon > 0)
                {
                    float parsed;
                    if (float.TryParse(option.Substring(0, colon).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    {
                        value = parsed;
                    }
                }
                items.Add(new ComboItem { Name = option, Value = value });
            }
            return items;
        }
    }
}
