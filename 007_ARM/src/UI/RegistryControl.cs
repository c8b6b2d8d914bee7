using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ARM
{
    /// <summary>
    /// A check box that shows and sets one value under a registry key of the machine (by default the
    /// program's entry under Run, i.e. start with Windows). Checked writes RegistryValue (or the path
    /// of the program) under RegistryKey, unchecked deletes it; a refused write shows
    /// RegistryErrorText and turns the box back.
    /// </summary>
    public class RegistryControl : CheckBox
    {
        private bool _silent;

        public string RegistryCaption { get { return Text; } set { Text = value; } }

        public Color RegistryCaptionColor { get { return ForeColor; } set { ForeColor = value; } }

        public string RegistryErrorText { get; set; }

        public string RegistryKey { get; set; }

        public string RegistryPath { get; set; }

        public string RegistryValue { get; set; }

        public bool RegistryState
        {
            get { return Checked; }
            set { SetSilent(value); }
        }

        private void SetSilent(bool value)
        {
            _silent = true;
            try { Checked = value; }
            finally { _silent = false; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (DesignMode || string.IsNullOrEmpty(RegistryPath) || string.IsNullOrEmpty(RegistryKey)) return;
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(RegistryPath))
                    SetSilent(key?.GetValue(RegistryKey) != null);
            }
            catch
            {
                SetSilent(false);
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (_silent || DesignMode || string.IsNullOrEmpty(RegistryPath) || string.IsNullOrEmpty(RegistryKey)) return;
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(RegistryPath))
                {
                    if (Checked)
                        key.SetValue(RegistryKey, RegistryValue ?? Application.ExecutablePath);
                    else
                        key.DeleteValue(RegistryKey, false);
                }
            }
            catch
            {
                SetSilent(!Checked);
                MessageBox.Show(RegistryErrorText, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
