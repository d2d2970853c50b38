/*
 * Clips a panel to a rounded rectangle with a 7-pixel corner radius when its window is created. It
 * also holds a helper that outlines a control with cut corners in a translucent blue pen, and a
 * designer-style setup that sets the font.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace VPNClient
{
    class RoundPanel:Panel
    {
        /// <summary>
        /// The region is computed once from the client size at creation, and nothing here rebuilds
        /// it when the panel is later resized.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            //定义圆角矩形长度,弧形角度90度
            int w = 7;
            //目标矩形,绘制区
            Rectangle rect = ClientRectangle;
            GraphicsPath gp = new GraphicsPath();
            //用这四段弧连成一个封闭的矩形,弧与弧连接处是线段
            gp.AddArc(0, 0, w * 2, w * 2, 180, 90);
            // The extra minus one keeps the right arcs inside the last pixel column; for a width
            // of 100 the box starts at x = 85.
            gp.AddArc(rect.Width - w * 2 - 1, 0, w * 2, w * 2, 270, 90);
            gp.AddArc(rect.Width - w * 2 - 1, rect.Height - w * 2 - 1, w * 2, w * 2, 0, 90);
            gp.AddArc(0, rect.Height - w * 2 - 1, w * 2, w * 2, 90, 90);
            // Closing the figure adds the left edge from the bottom-left arc back up to the first
            // arc.
            gp.CloseFigure();
            //用上面的封闭矩形来设置控件
            Region region = new Region(gp);
            region.Union(gp);
            this.Region = region;
            gp.Dispose();
        }

        /// <summary>
        /// Traces twelve points that form a rectangle with 2-pixel diagonal cuts at each corner.
        /// Width and height are reduced by one so the right and bottom lines land on visible
        /// pixels; a 50-pixel-wide control gets its right edge at x = 49.
        /// </summary>
        private void Draw(Graphics graphics, Control control)
        {
            float width = control.Width - 1.0f;
            float height = control.Height - 1.0f;

            PointF[] shadowPoint =
            {
               new PointF(2.0f,0.0f),
               new PointF(width-2.0f,0.0f),
               new PointF(width-1.0f,1.0f),
               new PointF(width,2.0f),
               new PointF(width,height-2.0f),
               new PointF(width-1.0f,height-1.0f),
               new PointF(width-2.0f,height),
               new PointF(2.0f,height),
               new PointF(1.0f,height-1.0f),
               new PointF(0.0f,height-2.0f),
               new PointF(0.0f,2.0f),
               new PointF(1.0f,1.0f)
          };
            GraphicsPath grapicspath = new GraphicsPath();
            grapicspath.AddLines(shadowPoint);
            // An alpha of 150 out of 255 blends the blue with whatever is behind it.
            Pen pen = new Pen(Color.FromArgb(150, Color.Blue), 1.0f);
            pen.DashStyle = DashStyle.Solid;
            graphics.DrawPath(pen, grapicspath);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RoundPanel
            // 
            this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ResumeLayout(false);

        }
    }
}
