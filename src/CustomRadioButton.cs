/*
 * A radio button that ignores clicks and mouse presses while CanEdit is false, and that a
 * right-click can uncheck when CanRemove is set and Must is not. The three flags are plain fields,
 * read only by the OnClick and OnMouseDown overrides.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Spicy.Windows.Forms
{
	public class CustomRadioButton : RadioButton
	{
		private bool must = false;
		[DefaultValue(false)]
		[Bindable(true)]
		[Category("カスタムプロパティ")]
		[Description("必須項目か？")]
		public bool Must
		{
			get { return must; }
			set { must = value; }
		}

		private bool canRemove = false;
		
		/// <summary>
		/// チェックを外せるかどうかを返します
		/// </summary>
		[DefaultValue(true)]
		[Bindable(true)]
		[Category("カスタムプロパティ")]
		[Description("チェックを外せるかどうか")]
        public bool CanRemove
		{
            get { return canRemove; }
			set { canRemove = value; }
		}

		public CustomRadioButton()
		{
		}
		protected override void OnClick(EventArgs e)
		{

				if (canEdit)
				{
					base.OnClick(e);
				}

		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (canEdit)
			{
				// The uncheck happens before the base handler runs, and only on a button that is
				// already checked.
				if (this.Checked && e.Button.Equals(MouseButtons.Right)
							&& canRemove && !must)
				{
					this.Checked = false;

				}
				base.OnMouseDown(e);
			}
		}

		private bool canEdit = true;
		public bool CanEdit
		{
			get { return canEdit; }
			set { canEdit = value; }
		}


	}
}
