/*
 * Helpers that enable, show, fill and read Web Forms controls, either found by ID or found by
 * walking a control's whole subtree. Reading into a model happens in two steps. First,
 * GetControlsValue with a dictionary collects values keyed by control ID minus a three-character
 * prefix. Then the model overload converts each value to the type of the property with the same
 * name. List controls are tested before text controls because a ListControl also implements the
 * text interfaces.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MyLibrary
{
    public static class EnumExt
    {
        /// <summary>
        /// There is a single member; GetControlValue accepts it but does not use it.
        /// </summary>
        public enum ControlValueType { Text }
    }

    public static class ControlExt
    {
        public static void SetControlsEnable(this Control parent, string id, bool isEnable)
        {
            // An ID that is not found, or a control that is not a WebControl, leaves everything
            // unchanged.
            var control = parent.FindControl(id) as WebControl;
            if (control != null) control.Enabled = isEnable;
        }

        /// <summary>內含的所有輸入控制項</summary>
        public static void SetControlsEnable(this Control parent, bool isEnable)
        {
            foreach (Control control in parent.Controls)
            {
                // Recursion continues into every child, including children of matched controls, so
                // nested inputs deep in the tree are reached.
                if (control is IEditableTextControl || control is ICheckBoxControl) ((WebControl)control).Enabled = isEnable;
                control.SetControlsEnable(isEnable);
            }
        }

        public static void SetControlVisible(this Control parent, string id, bool isVisible)
        {
            var control = parent.FindControl(id);
            if (control != null) control.Visible = isVisible;
        }

        public static void SetControlValue(this Control parent, string id, object value)
        {
            var control = parent.FindControl(id);
            // Null becomes "". A list then has its selection cleared and selects nothing unless an
            // item has the value "".
            string text = (value ?? "").ToString();
            if (control is ListControl)
            {
                var list = (ListControl)control;
                list.ClearSelection();
                var item = list.Items.FindByValue(text);
                // A value that is not in the list leaves nothing selected.
                if (item != null) item.Selected = true;
            }
            else if (control is ITextControl) ((ITextControl)control).Text = text;
        }

        public static void SetControlToolTip(this WebControl control, string text)
        {
            control.ToolTip = text;
        }

        public static string GetControlValue(this Control parent, string id, EnumExt.ControlValueType valueType)
        {
            // For a ListControl, Text returns the selected value; null means no control with that
            // ID, or one without text.
            var control = parent.FindControl(id) as ITextControl;
            return control == null ? null : control.Text;
        }

        /// <summary>內含控制項的值，key 為控制項 ID 去掉前三碼（txt、ddl、chk）</summary>
        public static void GetControlsValue(this Control parent, Dictionary<string, string> values)
        {
            foreach (Control control in parent.Controls)
            {
                // For example, ID txtName gives key Name. IDs of three characters or fewer are
                // skipped, and a later control with the same key overwrites an earlier one.
                if (control.ID != null && control.ID.Length > 3)
                {
                    string key = control.ID.Substring(3);
                    if (control is ListControl) values[key] = ((ListControl)control).SelectedValue;
                    else if (control is ICheckBoxControl) values[key] = ((ICheckBoxControl)control).Checked.ToString();
                    else if (control is IEditableTextControl) values[key] = ((ITextControl)control).Text;
                }
                // Children are walked even when their parent was matched.
                control.GetControlsValue(values);
            }
        }

        /// <summary>內含控制項的值寫入 model 的同名屬性</summary>
        public static void GetControlsValue(this Control parent, object model)
        {
            var values = new Dictionary<string, string>();
            parent.GetControlsValue(values);
            foreach (var pair in values)
            {
                // Property lookup is case-sensitive. Empty values are skipped, so a cleared field
                // leaves the model's existing value in place.
                var prop = model.GetType().GetProperty(pair.Key);
                if (prop == null || string.IsNullOrEmpty(pair.Value)) continue;
                Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                // Strings and dates pass through as text. Other types are parsed as an invariant
                // decimal and then converted, so "1,234" becomes 1234 and "12.6" becomes 13 for an
                // int.
                object value = type == typeof(string) || type == typeof(DateTime) ? (object)pair.Value
                    : decimal.Parse(pair.Value, NumberStyles.Any, CultureInfo.InvariantCulture);
                prop.SetValue(model, Convert.ChangeType(value, type));
            }
        }

        /// <summary>key 為值，value 為顯示文字</summary>
        public static void BindListControlByDictData(this ListControl list, Dictionary<string, string> data)
        {
            list.Items.Clear();
            // The dictionary value is the display text and the key is the item value; items follow
            // the dictionary's enumeration order.
            foreach (var pair in data) list.Items.Add(new ListItem(pair.Value, pair.Key));
        }
    }
}
