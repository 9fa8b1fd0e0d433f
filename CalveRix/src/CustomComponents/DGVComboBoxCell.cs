using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalveRix.CustomComponents
{
    /// <summary>
    /// Combo cell of an enum parameter. It maps the option value to its text and back, and opens
    /// its editor on the current option, itself: Mono's DataGridViewComboBoxCell ignores
    /// ValueMember and DisplayMember when it formats, parses and starts editing.
    /// </summary>
    public class DGVComboBoxCell : DataGridViewComboBoxCell
    {
        private DGVComboOptions.ComboItem Find(Predicate<DGVComboOptions.ComboItem> match)
        {
            return (DataSource as List<DGVComboOptions.ComboItem>)?.Find(match);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            DGVComboOptions.ComboItem item = Find(x => x.Value.Equals(value));
            return item != null ? item.Name : base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            DGVComboOptions.ComboItem item = Find(x => x.Name.Equals(formattedValue));
            return item != null ? item.Value : base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            ((ComboBox)DataGridView.EditingControl).Text = initialFormattedValue as string;
        }
    }
}
