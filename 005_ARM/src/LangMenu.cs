/*
 * Builds three language submenus, for the database, the running module and all modules' config
 * files, and applies a language when an item is clicked. CreateLangMenu stores each root, fills it
 * with Ukrainian, English and Russian items tagged with ISO codes, and ticks the current one. Each
 * click handler reads the tag, applies the change and rebuilds the affected submenu so the tick
 * moves. The database path runs a per-language SQL script after confirmation; the all-modules path
 * switches the running module, then rewrites activeLanguage in each .cfg file found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Message = System.Windows.Forms.MessageBox;
using System.IO;
using System.Xml;

namespace ARM
{
    public class LangMenu
    {
        public enum LangType { DataBase, Module, AllModules }
        private ToolStripMenuItem dbRoot;
        private ToolStripMenuItem appRoot;
        private ToolStripMenuItem allRoot;
        /// <summary>
        /// Callback run after the module language changes, before the Module submenu is rebuilt.
        /// </summary>
        private Action setLandFunc;
        public LangMenu(Action setLang)
        {
            setLandFunc = setLang;
        }
        private ToolStripMenuItem CreateItem(string text, string tag, string currLang, LangType type)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text) { Tag = tag };
            // The tag is the ISO code, so an item is ticked only when it matches the current
            // language; all-modules items are never ticked because their current language is
            // empty.
            item.Checked = currLang == tag;
            switch (type)
            {
                case LangType.DataBase:
                    item.Click += this.mnDBLangClick;
                    break;
                case LangType.Module:
                    item.Click += this.mnLangClick;
                    break;
                case LangType.AllModules:
                    item.Click += this.mnAllLangClick;
                    break;
            }
            return item;
        }
        /// <summary>
        /// Must be called for a type before its items are clicked, since handlers rebuild through
        /// the stored root; mnAllLangClick also rebuilds the Module root, so that one must be set
        /// too.
        /// </summary>
        public void CreateLangMenu(ToolStripMenuItem root, LangType type)
        {
            switch (type)
            {
                case LangType.DataBase:
                    this.dbRoot = root;
                    break;
                case LangType.Module:
                    this.appRoot = root;
                    break;
                case LangType.AllModules:
                    this.allRoot = root;
                    break;
            }
            // Clearing first lets the handlers call this again to rebuild without duplicating
            // items.
            root.DropDownItems.Clear();
            string currLang = "ru";
            switch (type)
            {
                case LangType.DataBase:
                    currLang = MainVar.localDM.GetParamStr("DB_LANG");
                    break;
                case LangType.Module:
                    currLang = Config.Instance.activeLanguage;
                    break;
                case LangType.AllModules:
                    currLang = string.Empty;
                    break;
            }

            root.DropDownItems.Add(CreateItem(Properties.CommonResource.mnUkLang, "uk", currLang, type));
            root.DropDownItems.Add(CreateItem(Properties.CommonResource.mnEnLang, "en", currLang, type));
            root.DropDownItems.Add(CreateItem(Properties.CommonResource.mnRuLang, "ru", currLang, type));
        }
        private void mnLangClick(object sender, EventArgs e)
        {
            if ((sender as ToolStripMenuItem).Checked)
                return;
            string lang = (sender as ToolStripMenuItem).Tag.ToString();

            ILanguageTemplate langTemplate = Languages.List.Find(element => element.ISOCode == lang);
            // A tag with no matching language template falls back to English, both for the stored
            // setting and for the template applied.
            if (langTemplate == null)
            {
                Config.Instance.activeLanguage = "en";
                langTemplate = Languages.List.Find(element => element.ISOCode == "en");
            }
            else
                Config.Instance.activeLanguage = lang;
            MainVar.SetLanguage(langTemplate);
                        
            setLandFunc();
            CreateLangMenu(appRoot, LangType.Module);
        }
        private void mnDBLangClick(object sender, EventArgs e)
        {
            if ((sender as ToolStripMenuItem).Checked)
                return;
            string lang = (sender as ToolStripMenuItem).Tag.ToString();
            // The submenu is rebuilt only when the script ran through, so after a refusal or
            // failure the tick stays on the old language.
            if (this.SetDataBaseLanguage(lang, @".\DataBase\Update\", (sender as ToolStripMenuItem).Text))
                this.CreateLangMenu(this.dbRoot, LangType.DataBase);
        }
        /// <summary>
        /// Returns false with nothing applied when there is no local data module, when the script
        /// file, for example .\DataBase\Update\dblang_en.sql, does not exist, or when the user
        /// declines; a failing statement or any exception also returns false.
        /// </summary>
        private bool SetDataBaseLanguage(string dbLang, string scriptPath, string descr)
        {
            if (MainVar.localDM == null) return false;
            try
            {
                string scriptFile = scriptPath + "dblang_" + dbLang + ".sql";
                if (!File.Exists(scriptFile)) return false;

                string currLang = MainVar.localDM.GetParamStr("DB_LANG");
                if (Message.Show(string.Format(Properties.CommonResource.wQLang, descr), Properties.CommonResource.wSetLang, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return false;

                // For the "PG" database type the whole script goes in one command; other types get
                // it split into statements.
                if (MainVar.cDB_TYPE == "PG")
                {
                    string script = File.ReadAllText(scriptFile, System.Text.Encoding.GetEncoding(1251));
                    return MainVar.localDM.ExecCommand(script);
                }

                StreamReader streamReader = new StreamReader(scriptFile, System.Text.Encoding.GetEncoding(1251));
                string command = "";
                while (!streamReader.EndOfStream)
                {
                    string line = streamReader.ReadLine();
                    if (line == null || line.Trim().Length <= 0)
                        continue;
                    // A statement ends at a line whose last character is ';'; non-blank lines are
                    // appended to the pending command until then.
                    bool isEndCommand = line[line.Length - 1] == ';';
                    command += line;
                    if (isEndCommand)
                    {
                        if (MainVar.cDB_TYPE == "ORA")
                            command = command.TrimEnd(new char[] { ' ', ';' });
                        bool exec = MainVar.localDM.ExecCommand(command);
                        // The first failing statement stops the run, and statements already
                        // executed stay applied.
                        if (!exec)
                            return false;
                        command = "";
                    }

                    // Lets the window process messages between lines of a long script.
                    Application.DoEvents();
                }

                return true;                
            }
            catch
            {
                return false;
            }

        }
        private void mnAllLangClick(object sender, EventArgs e)
        {
            if (Message.Show(Properties.CommonResource.wQLangAll, Properties.CommonResource.wSetLangAll, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            string lang = (sender as ToolStripMenuItem).Tag.ToString();

            // Applies the language to the running module through the same path as a Module click,
            // which also rebuilds the Module submenu.
            mnLangClick(sender, e);
            try
            {
                string selfDir = Path.GetDirectoryName(MainVar.GetConfPath());
                // In multi-user mode only .cfg files directly in the config folder are updated;
                // otherwise subfolders are searched too.
                Directory.GetFiles(selfDir, "*.cfg", GlobalConfig.Instance.MultiUser ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories).Where(f => f != "Conf.cfg").ToList().ForEach(f =>
                {
                    // Each file has its own try, so one unreadable or malformed file does not stop
                    // the rest; only the first activeLanguage element changes, and files without
                    // one are not saved.
                    try
                    {
                        XmlDocument xml = new XmlDocument();
                        xml.Load(f);
                        XmlNodeList noteList = xml.GetElementsByTagName("activeLanguage");
                        if (noteList.Count > 0)
                        {
                            noteList.Cast<XmlNode>().First().InnerText = lang;
                            xml.Save(f);
                        }
                    }
                    catch
                    {
                                
                    }
                });
            }
            catch
            {

            }
        }
    }
}
