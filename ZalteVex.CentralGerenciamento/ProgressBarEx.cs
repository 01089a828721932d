/*
 * A progress bar that paints itself, drawing either a vertical fill coloured by completion or a
 * caption in place of the fill. UserPaint sends all drawing to OnPaint. Text, ExibirTexto and
 * Value repaint only when their value actually changes. Refresh re-invokes itself on the control's
 * thread when it is called from another thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

public class ProgressBarEx : ProgressBar
{
    private Font _fonte = new Font(FontFamily.GenericSansSerif, 10.0f, FontStyle.Bold);
    private Font _fonteTexto = new Font(FontFamily.GenericSansSerif, 10.0f);
    private string _text;
    private bool _exibirTexto;

    private Brush _brushBarra;
    private Brush _brushFonte;

    public ProgressBarEx()
    {
        // Modify the ControlStyles flags 
        //http://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles.aspx
        SetStyle(ControlStyles.UserPaint, true);
        Style= ProgressBarStyle.Continuous;
        base.Step = 1;
    }

    /// <summary>
    /// The caption is kept in its own field and is drawn only while ExibirTexto is true.
    /// </summary>
    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            if (_text != value)
            {
                _text = value;
                Refresh();
            }
        }
    }
    public override void Refresh()
    {
        if (this.InvokeRequired)
        {
            System.Threading.ThreadStart metodo = new System.Threading.ThreadStart(this.Refresh);
            // Invoke blocks the calling thread until the UI thread has finished the repaint.
            this.Invoke(metodo);
            return;
        }
        base.Refresh();
    }
    public bool ExibirTexto
    {
        get
        {
            return _exibirTexto;
        }
        set
        {
            if (_exibirTexto != value)
            {
                _exibirTexto = value;
                Refresh();
            }
        }
    }

    public new int Value
    {
        get
        {
            return base.Value;
        }
        set
        {
            if (value != base.Value)
            {
                base.Value = value;
                Refresh();
            }
        }
    }
  

    protected override void OnPaint(PaintEventArgs e)
    {
        // The native frame is inset by 2 px, and the white interior by a further 3 px.
        Rectangle rec = new Rectangle(2, 2, this.ClientRectangle.Width - 4, this.ClientRectangle.Height - 4);

        if (ProgressBarRenderer.IsSupported)
        {
            ProgressBarRenderer.DrawVerticalBar(e.Graphics, rec);
        }

        rec.X += 3; rec.Y += 3;
        rec.Width -= 6; rec.Height -= 6;

        e.Graphics.FillRectangle(Brushes.WhiteSmoke, rec.X, rec.Y, rec.Width, rec.Height);

        // Maximum must be nonzero, or the decimal division throws. The percentage is rounded, e.g.
        // Value 47 of 50 gives 0.94 and shows "94%".
        decimal achievement = ((decimal)Value / (decimal)Maximum);
        int p = Convert.ToInt32(achievement * 100);

        _brushFonte = Brushes.Black;
        String text = p.ToString() + "%";

        if (ExibirTexto)
        {
            text = Text;
        }
        else if (Value > 0)
        {
            // The fill grows from the bottom. With an interior height of 100 and 0.94 done, Y
            // becomes 6 and the height 94. The bar is drawn 5 px lower to sit inside the frame.
            rec.Y = (int)Decimal.Truncate((Convert.ToDecimal(rec.Height) * (1 - achievement)));
            rec.Height = rec.Height - rec.Y;

            // Thresholds use the rounded p, so 99.6% rounds to 100 and already turns blue with
            // light text. 95–99 is YellowGreen, 80–94 is Gold, and anything lower is Red.
            if (p == 100)
            {
                _brushBarra = Brushes.RoyalBlue;
                _brushFonte = Brushes.WhiteSmoke;
            }
            else if (p >= 95)
            {
                _brushBarra = Brushes.YellowGreen;
            }
            else if (p >= 80)
            {
                _brushBarra = Brushes.Gold;
            }
            else
            {
                _brushBarra = Brushes.Red;
            }
            e.Graphics.FillRectangle(_brushBarra, rec.X, rec.Y + 5, rec.Width, rec.Height);
        }

        // Centred on the whole client area and always measured with the bold font, even when the
        // caption is drawn in the regular one.
        PointF pontoTexto = new PointF(ClientRectangle.Width / 2 - (e.Graphics.MeasureString(text, _fonte).Width / 2.0F),
                        ClientRectangle.Height / 2 - (e.Graphics.MeasureString(text, _fonte).Height / 2.0F));

        if (!ExibirTexto)
        {
            // The dark gray shadow, offset by 1 px, is drawn only behind the percentage, not
            // behind a caption.
            e.Graphics.DrawString(text, _fonte, Brushes.DarkGray, new PointF(pontoTexto.X + 1, pontoTexto.Y + 1));
        }
        e.Graphics.DrawString(text, ExibirTexto ? _fonteTexto : _fonte, _brushFonte, pontoTexto);
    }
}
