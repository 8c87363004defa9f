/*
 * Builds and runs a demo window in which AddBox stacks a label and a CustomTextBox for each kind
 * of check, each checked at Validating. The boxes share the top offset, which moves down 30 pixels
 * per row. Below the last row sits a group of three CustomRadioButtons with different edit and
 * removal settings.
 */
using System;
using System.Windows.Forms;
using Spicy.Windows.Forms;

namespace Example
{
	/// <summary>
	/// A form with one CustomTextBox per kind of check, each checked on leaving, and a group of
	/// CustomRadioButtons.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Vertical position of the next row. AddBox reads it and then advances it, so rows appear
		/// in call order. The group box takes the value left after the six boxes: 10 + 6 × 30 =
		/// 190.
		/// </summary>
		static int top = 10;

		static CustomTextBox AddBox(Form form, string label, InputCheckedKind kind)
		{
			form.Controls.Add(new Label { Text = label, Left = 10, Top = top + 3, Width = 160 });
			CustomTextBox box = new CustomTextBox { CheckedKind = kind, CheckedTiming = InputCheckedTiming.Validating, Left = 180, Top = top, Width = 150 };
			form.Controls.Add(box);
			top += 30;
			return box;
		}

		[STAThread]
		static void Main()
		{
			Form form = new Form { Text = "Spicy.Windows.Forms", Width = 400, Height = 420 };
			AddBox(form, "整数（マイナス可）", InputCheckedKind.Integer).AllowMinus = true;
			CustomTextBox dec = AddBox(form, "小数 2桁 0～100", InputCheckedKind.Decimal);
			dec.DecimalPlace = 2;
			dec.UsedLimit = true;
			dec.MaxValue = 100;
			AddBox(form, "通貨", InputCheckedKind.Currency);
			AddBox(form, "郵便番号", InputCheckedKind.ZipCode);
			AddBox(form, "全角", InputCheckedKind.FullSize);
			AddBox(form, "整数（貼り付け不可）", InputCheckedKind.Integer).CanPaste = false;

			GroupBox group = new GroupBox { Text = "ラジオボタン", Left = 10, Top = top, Width = 360, Height = 120 };
			group.Controls.Add(new CustomRadioButton { Text = "右クリックで外せる", CanRemove = true, Left = 10, Top = 20, Width = 300 });
			group.Controls.Add(new CustomRadioButton { Text = "必須（右クリックでも外れない）", CanRemove = true, Must = true, Left = 10, Top = 50, Width = 300 });
			group.Controls.Add(new CustomRadioButton { Text = "変更不可", CanEdit = false, Left = 10, Top = 80, Width = 300 });
			form.Controls.Add(group);

			Application.Run(form);
		}
	}
}
