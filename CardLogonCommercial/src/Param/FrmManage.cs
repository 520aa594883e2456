/*
 * Builds one borderless page for each MIREVIKForms value inside a parent control and shows one
 * page at a time by toggling visibility. AddFormsToParent must run before ShowForm; otherwise the
 * dictionary is empty, no page appears and no event fires. Each time a page is shown, OnFormShow
 * is raised with that page and a flag. The flag is true only for Config, LogonForm and FileMon.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CardLogonCommercial;

namespace MIREVIK.Param.FormManage
{
    /// <summary>
    /// Pages are created in this declaration order, because Enum.GetValues returns the values
    /// sorted.
    /// </summary>
    public enum MIREVIKForms
    {
        Cards,
        Record,
        User,
        Config,
        LogonForm,
        FileMon,
        About
    }

    /// <summary>
    /// ConfigEnabled is the flag ShowForm computes for the page being shown.
    /// </summary>
    public delegate void FormShowEvent(object sender, bool ConfigEnabled);

    /// <summary>
    /// Holds one page per toolbar button inside the main window and shows one at a time.
    /// </summary>
    public class FrmManage
    {
        public ZENLETECParam YOWOparam;
        public event FormShowEvent OnFormShow;
        /// <summary>
        /// Keyed by page type, so each type has exactly one entry.
        /// </summary>
        private Dictionary<MIREVIKForms, MainFormBase> Pages = new Dictionary<MIREVIKForms, MainFormBase>();

        public FrmManage(ZENLETECParam yowoparam)
        {
            YOWOparam = yowoparam;
        }

        private MainFormBase CreateForm(MIREVIKForms FormType)
        {
            switch (FormType)
            {
                case MIREVIKForms.Cards: return new FrmCards(YOWOparam);
                case MIREVIKForms.Record: return new FrmRecord(YOWOparam);
                case MIREVIKForms.User: return new FrmUser(YOWOparam);
                case MIREVIKForms.Config: return new FrmConfig(YOWOparam);
                case MIREVIKForms.LogonForm: return new FrmLogonForm(YOWOparam);
                case MIREVIKForms.FileMon: return new FrmFileMon(YOWOparam);
                case MIREVIKForms.About: return new FrmAbout(YOWOparam);
            }
            // A value without a case gives null, and AddFormsToParent skips it.
            return null;
        }

        public void AddFormsToParent(Control parent)
        {
            foreach (MIREVIKForms FormType in System.Enum.GetValues(typeof(MIREVIKForms)))
            {
                MainFormBase page = CreateForm(FormType);
                if (page == null) continue;
                // A Form must have TopLevel false before it can be added to another control's
                // Controls.
                page.TopLevel = false;
                page.FormBorderStyle = FormBorderStyle.None;
                page.Dock = DockStyle.Fill;
                parent.Controls.Add(page);
                Pages[FormType] = page;
            }
        }

        public void ShowForm(MIREVIKForms FormType)
        {
            foreach (KeyValuePair<MIREVIKForms, MainFormBase> page in Pages)
            {
                // Every page except the requested one is hidden. Asking for a type with no page
                // hides them all.
                page.Value.Visible = page.Key == FormType;
            }
            MainFormBase shown;
            // Raised only when the page exists and a handler is attached. For example,
            // ShowForm(Record) passes false and ShowForm(Config) passes true.
            if (Pages.TryGetValue(FormType, out shown) && OnFormShow != null)
            {
                OnFormShow(shown, FormType == MIREVIKForms.Config || FormType == MIREVIKForms.LogonForm || FormType == MIREVIKForms.FileMon);
            }
        }
    }
}
