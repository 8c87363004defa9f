/*
 * Tests CustomTextBox and CustomRadioButton by showing them on real forms, then driving them
 * through WndProc with hand-built messages or through focus changes pumped by
 * Application.DoEvents. The Message subclasses expose WndProc and count what gets through to
 * DefWndProc or MouseDown. Tests run one at a time, so one test's focus changes and culture swap
 * cannot reach another.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Spicy.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Spicy.Windows.Forms.Tests
{
	/// <summary>Delivers window messages to the box as keystrokes and pastes reach it.</summary>
	class MessageTextBox : CustomTextBox
	{
		/// <summary>
		/// Counts 0x302 messages that get past CustomTextBox's WndProc to DefWndProc; it stays 0
		/// when the box swallows them.
		/// </summary>
		public int PastesReachingBase;

		public void Send(int msg, int wParam)
		{
			Message m = Message.Create(Handle, msg, (IntPtr)wParam, IntPtr.Zero);
			WndProc(ref m);
		}

		public void Type(string keys)
		{
			// Each char is sent as a separate message with its code in wParam, so the box filters
			// the keys one at a time, in order.
			foreach (char c in keys) Send(0x102, c);
		}

		protected override void DefWndProc(ref Message m)
		{
			if (m.Msg == 0x302) PastesReachingBase++;
			base.DefWndProc(ref m);
		}
	}

	class MessageRadioButton : CustomRadioButton
	{
		public int MouseDowns;

		/// <summary>
		/// Counts MouseDown events raised, which shows whether a click got past CustomRadioButton's
		/// WndProc.
		/// </summary>
		public MessageRadioButton() { MouseDown += delegate { MouseDowns++; }; }

		public void Send(int msg, int buttons)
		{
			// lParam packs 5 into both the low and high 16 bits (327685), the x and y of the mouse
			// message.
			Message m = Message.Create(Handle, msg, (IntPtr)buttons, (IntPtr)((5 << 16) | 5));
			WndProc(ref m);
		}
	}

	public class ControlTests
	{
		const int WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_RBUTTONDOWN = 0x204, MK_LBUTTON = 1, MK_RBUTTON = 2;

		/// <summary>
		/// Stacks the controls 30 pixels apart and shows the form, then pumps messages so handles
		/// exist before the tests send anything; callers dispose the form.
		/// </summary>
		static Form Show(params Control[] controls)
		{
			Form form = new Form();
			for (int i = 0; i < controls.Length; i++)
			{
				controls[i].Top = i * 30;
				form.Controls.Add(controls[i]);
			}
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// '-12a-3' becomes '-123', so the letter and the second '-' are dropped. '.1.2.3x' becomes
		/// '1.23', so the leading point, the third point and the letter are dropped.
		/// </summary>
		[Theory]
		[InlineData(InputCheckedKind.Integer, true, "-12a-3", "-123")]
		[InlineData(InputCheckedKind.Decimal, false, ".1.2.3x", "1.23")]
		[InlineData(InputCheckedKind.Currency, false, "1a2b3", "123")]
		public void KeyFilterKeepsOnlyAllowedCharacters(InputCheckedKind kind, bool allowMinus, string keys, string expected)
		{
			MessageTextBox box = new MessageTextBox { CheckedKind = kind, AllowMinus = allowMinus };
			using (Show(box))
			{
				box.Type(keys);
				Assert.Equal(expected, box.Text);
			}
		}

		/// <summary>
		/// The paste message goes straight to WndProc; it reaches DefWndProc once with CanPaste
		/// true and never with false.
		/// </summary>
		[Theory]
		[InlineData(false, 0)]
		[InlineData(true, 1)]
		public void PasteReachesBaseOnlyWhenAllowed(bool canPaste, int expected)
		{
			MessageTextBox box = new MessageTextBox { CanPaste = canPaste };
			using (Show(box))
			{
				box.Send(0x302, 0);
				Assert.Equal(expected, box.PastesReachingBase);
			}
		}

		[Theory]
		[InlineData(InputCheckedKind.None, true, "abc", "")]
		[InlineData(InputCheckedKind.Integer, true, "", "")]
		[InlineData(InputCheckedKind.Integer, false, "", "整数のみ入力してください")]
		[InlineData(InputCheckedKind.FullSize, true, "あいう", "")]
		[InlineData(InputCheckedKind.FullSize, true, "あA", "全角で入力してください。")]
		[InlineData(InputCheckedKind.Integer, true, "12", "")]
		[InlineData(InputCheckedKind.Integer, true, "-12", "整数のみ入力してください")]
		[InlineData(InputCheckedKind.FullSizeKatakana, true, "アイウ", "")]
		[InlineData(InputCheckedKind.FullSizeKatakana, true, "あ", "全角カタカナのみ入力してください")]
		[InlineData(InputCheckedKind.HalfSizeKatakana, true, "ｱｲｳ", "")]
		[InlineData(InputCheckedKind.HalfSizeKatakana, true, "ア", "半角カタカナのみ入力してください")]
		[InlineData(InputCheckedKind.Hiragana, true, "あいう", "")]
		[InlineData(InputCheckedKind.Hiragana, true, "ア", "ひらがなのみ入力してください")]
		[InlineData(InputCheckedKind.ZipCode, true, "123-4567", "")]
		[InlineData(InputCheckedKind.ZipCode, true, "1234567", "郵便番号を入力してください")]
		[InlineData(InputCheckedKind.Tel, true, "03-1234-5678", "")]
		[InlineData(InputCheckedKind.Tel, true, "0312345678", "電話番号を入力してください")]
		[InlineData(InputCheckedKind.Currency, true, "1234", "")]
		[InlineData(InputCheckedKind.Currency, true, "12a", "通貨表記にしてください。")]
		public void InputCheckJudgesEachKind(InputCheckedKind kind, bool canEmpty, string text, string expected)
		{
			// No form is needed here, because InputCheck reads Text directly. It must return true
			// exactly when the message comes back empty, and an empty Integer passes only when
			// CanEmpty is true.
			CustomTextBox box = new CustomTextBox { CheckedKind = kind, CanEmpty = canEmpty, Text = text };
			string message;
			Assert.Equal(expected.Length == 0, box.InputCheck(out message));
			Assert.Equal(expected, message);
		}

		[Theory]
		[InlineData("1.5", "1.50", "")]
		[InlineData("100.5", "100.50", "入力範囲は 0 ～ 100 です。")]
		[InlineData("1.234", "1.234", "小数点以下が2桁以下の実数を入力してください")]
		public void DecimalIsPaddedAndLimited(string text, string shown, string expected)
		{
			// '1.5' is padded to '1.50' and passes. '100.5' is padded too but fails MaxValue 100.
			// '1.234' has three places, so it is left as typed and fails the places check.
			CustomTextBox box = new CustomTextBox { CheckedKind = InputCheckedKind.Decimal, DecimalPlace = 2, UsedLimit = true, MaxValue = 100, Text = text };
			string message;
			Assert.Equal(expected.Length == 0, box.InputCheck(out message));
			Assert.Equal(shown, box.Text);
			Assert.Equal(expected, message);
		}

		[Theory]
		[InlineData(InputCheckedTiming.Validating, "1234567", false)]
		[InlineData(InputCheckedTiming.Validating, "123-4567", true)]
		[InlineData(InputCheckedTiming.None, "1234567", true)]
		public void ValidatingKeepsFocusOnInvalidValue(InputCheckedTiming timing, string text, bool leaves)
		{
			// '1234567' lacks the hyphen that '123-4567' has. With Validating timing the failed
			// check keeps focus in box; with None, focus moves to other.
			CustomTextBox box = new CustomTextBox { CheckedKind = InputCheckedKind.ZipCode, CheckedTiming = timing, Text = text };
			TextBox other = new TextBox();
			using (Show(box, other))
			{
				box.Focus();
				other.Focus();
				Application.DoEvents();
				Assert.Equal(leaves, other.Focused);
				Assert.Equal(!leaves, box.Focused);
			}
		}

		[Fact]
		public void CurrencyIsFormattedOnLeaveAndStrippedOnEnter()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Pinning the culture fixes what 1234.ToString("C") produces, including a group
			// separator. The finally block restores the old culture even when an assert fails.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
			try
			{
				CustomTextBox box = new CustomTextBox { CheckedKind = InputCheckedKind.Currency, CheckedTiming = InputCheckedTiming.Validating };
				TextBox other = new TextBox();
				using (Show(box, other))
				{
					box.Focus();
					box.Text = "1234";
					other.Focus();
					Application.DoEvents();
					Assert.True(other.Focused);
					Assert.Equal(1234.ToString("C"), box.Text);
					Assert.Contains(",", box.Text);
					Assert.Equal(1234, box.CurrencyValue);
					// Entering the box again strips the formatting back to bare digits, while
					// setting CurrencyValue reformats Text with no focus change.
					box.Focus();
					Application.DoEvents();
					Assert.Equal("1234", box.Text);
					box.CurrencyValue = 5000;
					Assert.Equal(5000.ToString("C"), box.Text);
					// A value this large fails the check on leave, so focus stays in box and the
					// text keeps its unformatted digits.
					box.Text = "10000000000";
					other.Focus();
					Application.DoEvents();
					Assert.True(box.Focused);
					Assert.Equal("10000000000", box.Text);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Theory]
		[InlineData(false, false, 0)]
		[InlineData(true, true, 1)]
		public void LockedRadioButtonIgnoresClicks(bool canEdit, bool checkedAfter, int mouseDowns)
		{
			MessageRadioButton button = new MessageRadioButton { CanEdit = canEdit };
			using (Show(button))
			{
				// Focus checks a radio button that no real mouse button is down on, so focus it first.
				button.Focus();
				// Cleared after focusing, so only the click decides the result; with CanEdit
				// false, neither the check nor MouseDown happens.
				button.Checked = false;
				button.Send(WM_LBUTTONDOWN, MK_LBUTTON);
				button.Send(WM_LBUTTONUP, 0);
				Assert.Equal(checkedAfter, button.Checked);
				Assert.Equal(mouseDowns, button.MouseDowns);
			}
		}

		[Theory]
		[InlineData(false, false)]
		[InlineData(true, true)]
		public void RightClickUnchecksUnlessMust(bool must, bool checkedAfter)
		{
			MessageRadioButton button = new MessageRadioButton { CanRemove = true, Must = must, Checked = true };
			using (Show(button))
			{
				// Only a right-button down is sent. With CanRemove it clears the check, unless
				// Must keeps it checked.
				button.Send(WM_RBUTTONDOWN, MK_RBUTTON);
				Assert.Equal(checkedAfter, button.Checked);
			}
		}
	}
}
