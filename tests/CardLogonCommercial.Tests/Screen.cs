// Drives the admin program's forms as a person would: finds controls by name, clicks, and answers
// each message box, keeping its text. Runs under Xvfb.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

static class Screen
{
    public static void Reset()
    {
        ServiceDesk.Reset();
        File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CardLogonCommercial.ini"));
    }

    public static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    public static T Field<T>(object form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

    public static void Show(Form form)
    {
        form.Show();
        Application.DoEvents();
    }

    /// <summary>Runs the action, answering every message box it opens; gives their texts.</summary>
    public static List<string> Answering(DialogResult answer, Action action)
    {
        var texts = new List<string>();
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
            {
                texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.DialogResult = answer;
            }
        };
        timer.Start();
        try { action(); }
        finally { timer.Dispose(); }
        return texts;
    }

    public static List<string> Click(Form form, string button, DialogResult answer = DialogResult.OK) =>
        Answering(answer, () => Find<Button>(form, button).PerformClick());
}
