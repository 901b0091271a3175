/*
 * A flat, borderless button whose background image changes with the mouse and the focus. image1
 * keeps the image at rest, because base.BackgroundImage is replaced on every state change. Each
 * handler passes its state's image to Show, which falls back to the image at rest when that image
 * is null. As a result, a button with only BackgroundImage set always looks the same.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Org.Melrotor.MisaTo.Firma
{
    /// <summary>
    /// A button drawn with four background images: BackgroundImage at rest, BackgroundImage2
    /// under the mouse, BackgroundImage3 with the focus, BackgroundImage4 while pressed.
    /// </summary>
    public class MyButton : Button
    {
        /// <summary>
        /// The image at rest, set only through the BackgroundImage setter.
        /// </summary>
        private Image image1;
        private Image image2;
        private Image image3;
        private Image image4;

        public Image BackgroundImage2
        {
            get { return image2; }
            set { image2 = value; }
        }

        public Image BackgroundImage3
        {
            get { return image3; }
            set { image3 = value; }
        }

        public Image BackgroundImage4
        {
            get { return image4; }
            set { image4 = value; }
        }

        /// <summary>
        /// The getter returns the image shown at the moment, which may be a state image. The setter
        /// also records the value as the image at rest.
        /// </summary>
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set
            {
                image1 = value;
                base.BackgroundImage = value;
            }
        }

        public MyButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            BackgroundImageLayout = ImageLayout.Stretch;
        }

        private void Show(Image image)
        {
            // Writes to base directly, so the override does not replace image1.
            base.BackgroundImage = image != null ? image : image1;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            Show(BackgroundImage2);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // On leaving, the focus image is kept while the button holds the focus; otherwise the
            // image at rest is shown.
            Show(Focused ? BackgroundImage3 : image1);
            base.OnMouseLeave(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Show(BackgroundImage3);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Shows the image at rest even if the mouse is still over the button.
            Show(image1);
            base.OnLostFocus(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Show(BackgroundImage4);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // After a press, the hover image comes back.
            Show(BackgroundImage2);
            base.OnMouseUp(e);
        }
    }
}
