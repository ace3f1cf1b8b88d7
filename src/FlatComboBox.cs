/*
 * Borderless, owner-drawn combo box whose closed face and list rows are painted from ThemeColors.
 * Mouse and drop-down handlers set three flags plus a hover index, then force an immediate
 * repaint. OnPaint reads the flags to pick the face color, and OnDrawItem reads the hover index to
 * shade list rows. Dispose unhooks the same handlers the constructor attaches.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public sealed class FlatComboBox : System.Windows.Forms.ComboBox
{
    public FlatComboBox()
    {
        // DropDownList makes the text non-editable, so OnPaint draws the whole closed face,
        // including this.Text.
        this.DropDownStyle = ComboBoxStyle.DropDownList;
        this.FlatStyle = FlatStyle.Flat;
        this.SetStyle(
            ControlStyles.UserPaint |
            ControlStyles.ResizeRedraw |
            ControlStyles.AllPaintingInWmPaint |
            ControlStyles.OptimizedDoubleBuffer, true);
        // With an owner-draw mode, each list row is drawn by OnDrawItem rather than by the system.
        this.DrawMode = DrawMode.OwnerDrawVariable;

        this.MouseEnter += OnMouseEnter;
        this.MouseLeave += OnMouseLeave;
        this.MouseDown += new MouseEventHandler(OnComboboxMouseDown);
        this.MouseUp += new MouseEventHandler(OnComboboxMouseUp);
        this.DropDown += OnDropDown;
        this.DropDownClosed += OnDropDownClosed;
        this.MouseMove += OnMouseMove;

        this.TabStop = false;
    }

    private bool _isMouseEnter;  // マウスがコンボボックスにある
    private bool _isPressed;     // マウスクリック中、またはDropDown中
    private bool _isDroppedList; // リストボックスが表示されているかのフラグ
    /// <summary>
    /// -1 means no row is hovered; OnDrawItem compares row indexes against it only while the list
    /// is open.
    /// </summary>
    private int _hoverIndex = -1; // ドロップダウンリストでマウスカーソルが指している項目

    /// <summary>
    /// マウスがコンボボックス上にあります
    /// </summary>
    private void OnMouseEnter(object sender, EventArgs e)
    {
        // Every handler except OnDropDownClosed clears _isDroppedList, so the plain face color set
        // on close lasts only until the next mouse or drop-down event.
        this._isDroppedList = false;
        this._isMouseEnter = true;
        this.Invalidate();
        // Update after Invalidate paints at once instead of waiting for the message queue; every
        // handler here uses this pair.
        this.Update();
    }

    /// <summary>
    /// マウスがコンボボックス上から退出します
    /// </summary>
    private void OnMouseLeave(object sender, EventArgs e)
    {
        this._isDroppedList = false;
        this._isMouseEnter = false;
        this.Invalidate();
        this.Update();
    }

    /// <summary>
    /// マウスがクリックされました
    /// </summary>
    private void OnComboboxMouseDown(object sender, MouseEventArgs e)
    {
        this._isDroppedList = false;
        this._isPressed = true;
        this.Invalidate();
        this.Update();
    }

    /// <summary>
    /// マウスのクリック状態が解除されました
    /// </summary>
    private void OnComboboxMouseUp(object sender, MouseEventArgs e)
    {
        this._isDroppedList = false;
        this._isPressed = false;
        this.Invalidate();
        this.Update();
    }

    /// <summary>
    /// ドロップダウンを表示しました
    /// </summary>
    private void OnDropDown(object sender, EventArgs e)
    {
        this._isDroppedList = false;
        this._isPressed = true;
        this.Invalidate();
        this.Update();
    }

    /// <summary>
    /// ドロップダウンを閉じました
    /// </summary>
    private void OnDropDownClosed(object sender, EventArgs e)
    {
        // Setting this flag makes OnPaint clear with the plain BackColor even while the mouse is
        // still over the control.
        this._isDroppedList = true;
        this._isPressed = false;
        if (this._hoverIndex != -1)
        {
            this._hoverIndex = -1;
        }
        var form = System.Windows.Forms.Form.ActiveForm;
        if (form != null)
        {
            // Clearing the active form's ActiveControl takes focus away from the combo box once
            // its list closes.
            form.ActiveControl = null;
        }
        this.Invalidate();
        this.Update();
    }

    /// <summary>
    /// マウスがドロップダウンリスト内を移動しました
    /// </summary>
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (this.DroppedDown)
        {
            // Row index comes from the Y coordinate: with ItemHeight 15, e.Y 40 gives 40 / 15 = 2,
            // the third row. Results outside 0 to Items.Count - 1 reset the index to -1.
            var hoverIndex = (e.Y / this.ItemHeight);
            if (0 <= hoverIndex && hoverIndex < this.Items.Count)
            {
                // Repainting only when the index changes avoids a redraw for every move within the
                // same row.
                if (this._hoverIndex != hoverIndex)
                {
                    this._hoverIndex = hoverIndex;
                    this.Invalidate();
                    this.Update();
                }
            }
            else
            {
                if (this._hoverIndex != -1)
                {
                    this._hoverIndex = -1;
                    this.Invalidate();
                    this.Update();
                }
            }
        }
    }

    /// <summary>
    /// プロパティ: 背景色（オーバーライド）
    /// </summary>
    public override Color BackColor
    {
        // Assigning BackColor still reaches the base setter, but reads always return this theme
        // color, so all painting here ignores an assigned value.
        get { return ThemeColors.Gray230; }
    }

    /// <summary>
    /// プロパティ: 文字色（オーバーライド）
    /// </summary>
    public override Color ForeColor
    {
        get { return ThemeColors.BlackTertiary; }
    }

    /// <summary>
    /// このコントロールで使われるウィンドウ スタイルを指定します
    /// </summary>
    protected override CreateParams CreateParams
    {
        get
        {
            // These style bits take effect when the window handle is created.
            CreateParams @params = base.CreateParams;

            // 枠線を削除
            @params.Style &= (~0x00800000);

            // 立体感を消す
            @params.ExStyle &= (~0x00000200);

            return @params;
        }
    }

    /// <summary>
    /// 描画処理（オーバーライド）
    /// </summary>
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
        // Indexes outside the item list, such as -1, draw nothing.
        if ((e.Index < 0) || (e.Index >= this.Items.Count))
        {
            return;
        }
        string text = this.GetItemText(this.Items[e.Index]);
        bool isSelect = ((e.State & DrawItemState.Selected) == DrawItemState.Selected);
        // Hover shading applies only while the list is open, so a leftover _hoverIndex cannot
        // shade rows otherwise.
        bool isHover = this.DroppedDown && (e.Index == this._hoverIndex);

        System.Drawing.Color backColor;
        // 背景色を呼び出し
        if (!this.Enabled)
        {
            // 無効状態
            backColor = this.BackColor;
        }
        else if (isSelect & isHover)
        {
            // 選択されかつマウスがホバーしている状態
            backColor = ThemeColors.BorderColor;
        }
        else if (isSelect)
        {
            // 選択状態（フォーカスは気にしない、分かりやすくするための手法だよ）
            backColor = ThemeColors.BorderColor;
        }
        else if (isHover)
        {
            // 非選択かつマウスがホバーしている状態
            backColor = ThemeColors.Gray218;
        }
        else
        {
            // 非選択状態。背景色はこのクラスと同じ色。
            backColor = this.BackColor;
        }

        System.Drawing.Color foreColor = this.Enabled ?
            this.ForeColor : ThemeColors.GrayAlternate;
            

        using (var solidBrush = new SolidBrush(backColor))
        {
            e.Graphics.FillRectangle(solidBrush, e.Bounds);
        }
        // Selected rows always get BlackPrimary text, even when the control is disabled; other
        // rows use foreColor.
        System.Windows.Forms.TextRenderer.DrawText(
            e.Graphics, text, this.Font, e.Bounds,
            (isSelect ? ThemeColors.BlackPrimary : foreColor),
            TextFormatFlags.VerticalCenter);

    }

    /// <summary>
    /// 描画処理（オーバーライド）
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        Graphics g = e.Graphics;

        // 背景色
        Color backColor = (!this.Enabled) ? this.BackColor :
                (this._isPressed) ? ThemeColors.Gray192 :   // 押下状態（ドロップダウン時）
                (this._isMouseEnter) ? ThemeColors.Gray218 :   // ホバー状態
                this.BackColor;                                   // 非選択状態

        g.Clear(this._isDroppedList ? this.BackColor : backColor);

        // Text starts 3 px in and stops short of the arrow area: a width of 120 gives a 102 px
        // text box from x 3 to x 105.
        var textRectangle = new Rectangle(3, 0, this.Width - 18, this.Height);
        TextRenderer.DrawText(
            g,
            this.Text,
            this.Font,
            textRectangle,
            this.Enabled ? ForeColor : ThemeColors.GrayAlternate,
            TextFormatFlags.VerticalCenter);

        // ドロップダウンの描画（プル）    
        var pullRectangle = new Rectangle(this.Width - 18, (this.Height - 8) / 2, 10, 8);
        // The arrow box is 10 by 8 px, 18 px from the right edge and vertically centered: a height
        // of 24 gives a top of (24 - 8) / 2 = 8.
        DrawPullDraw(g, pullRectangle, this.Enabled ? ForeColor : ThemeColors.GrayAlternate);
    }

    /// <summary>
    /// ドロップダウンのアイコンを描画する
    /// </summary>
    private void DrawPullDraw(Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Color color)
    {
        // V字の描画矢印
        using (var pen = new Pen(color, 1.6f))
        {
            pen.StartCap = LineCap.Round;
            pen.EndCap = LineCap.Round;

            // The antialias setting stays on the Graphics after the arrow is drawn.
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // For the 10 by 8 box at (102, 8), the center is (107, 12). The V then runs from (104,
            // 10) down to (107, 13) and back up to (110, 10).
            var centerX = rectangle.Left + (rectangle.Width / 2);
            var centerY = rectangle.Top + (rectangle.Height / 2);

            var p1 = new Point(centerX - 3, centerY - 2);
            var pc = new Point(centerX, centerY + 1);
            var p21 = new Point(centerX + 3, centerY - 2);

            graphics.DrawLine(pen, p1, pc);
            graphics.DrawLine(pen, p21, pc);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.MouseEnter -= OnMouseEnter;
            this.MouseLeave -= OnMouseLeave;
            // Removing a newly built MouseEventHandler works because delegate removal matches by
            // target and method, not by instance.
            this.MouseDown -= new MouseEventHandler(OnComboboxMouseDown);
            this.MouseUp -= new MouseEventHandler(OnComboboxMouseUp);
            this.DropDown -= OnDropDown;
            this.DropDownClosed -= OnDropDownClosed;
            this.MouseMove -= OnMouseMove;
        }

        base.Dispose(disposing);
    }
}
