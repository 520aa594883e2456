/*
 * Toolbar button painted by hand. Every property setter calls Invalidate so the next paint shows
 * the change. FormType and UserLevel are only stored here for whoever builds and handles the
 * toolbar.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MIREVIK.Param.FormManage;

namespace MIREVIK.Param.Button
{
    /// <summary>
    /// A toolbar button: its image above its text, highlighted while selected; the disabled image
    /// and no click while BtnEnabled is false.
    /// </summary>
    public class IMToolBarButton : Control
    {
        /// <summary>
        /// Separate from Control.Enabled, so a button marked disabled still gets mouse input but
        /// raises no Click.
        /// </summary>
        private bool enabled = true;
        private bool selected;
        private string text = "";

        public MIREVIKForms FormType { get; set; }
        public int UserLevel { get; set; }
        public Image InitalBmp { get; set; }
        public Image UnEnableBmp { get; set; }

        public bool BtnEnabled
        {
            get { return enabled; }
            set { enabled = value; Invalidate(); }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; Invalidate(); }
        }

        public string btnText
        {
            get { return text; }
            set { text = value; Invalidate(); }
        }

        protected override void OnClick(EventArgs e)
        {
            // Skipping the base call is what keeps Click handlers from running.
            if (enabled) base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Selection fills the whole client area before the image and text are drawn on top.
            if (selected) e.Graphics.FillRectangle(SystemBrushes.Highlight, ClientRectangle);
            Image image = enabled ? InitalBmp : UnEnableBmp;
            // The image is drawn at 32 by 32, centred across and 6 pixels from the top; for a
            // width of 80 it starts at x 24. If no image is set, nothing is drawn.
            if (image != null) e.Graphics.DrawImage(image, (Width - 32) / 2, 6, 32, 32);
            // Text is centred in the band from y 42 down, in the highlight text colour while
            // selected.
            TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(0, 42, Width, Height - 42),
                selected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.HorizontalCenter);
        }
    }
}
