/*
 * A TextBox that filters keystrokes by InputCheckedKind, can block pasting, and checks its Text on
 * focus loss when CheckedTiming is Validating. InputCheck holds every per-kind rule. OnValidating
 * shows its message through an ErrorProvider and cancels the focus change on failure. For
 * Currency, OnEnter strips the currency symbol and commas, OnKeyPress lets only digits through,
 * and OnLeave formats the number again with "C". The Decimal check can rewrite Text, padding it to
 * DecimalPlace digits.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Spicy.Windows.Forms
{
	/// <summary>
	/// チェック方法の種類を定義した列挙型です。
	/// </summary>
	public enum InputCheckedKind : uint
	{
		/// <summary>
		/// チェックをしません
		/// </summary>
		None = 0,
		/// <summary>
		/// 全角のみOK
		/// </summary>
		FullSize,
		/// <summary>
		/// 整数のみOK（マイナス値を考慮する）
		/// </summary>
		Integer,
		/// <summary>
		/// 全角カタカナのみOK
		/// </summary>
		FullSizeKatakana,
		/// <summary>
		/// 半角カタカナのみOK
		/// </summary>
		HalfSizeKatakana,
		/// <summary>
		/// ひらがなのみOK
		/// </summary>
		Hiragana,
		/// <summary>
		/// 郵便番号チェック（ハイフンあり）
		/// 項目がない場合は空文字もＯＫとなります
		/// </summary>
		ZipCode,
		/// <summary>
		/// 少数チェック
		/// </summary>
		Decimal,
		/// <summary>
		/// 電話番号
		/// </summary>
		Tel,
		/// <summary>
		/// 通貨表記
		/// </summary>
		Currency,
	}

	/// <summary>
	/// 入力チェックのタイミングを定義した列挙型です。
	/// </summary>
	public enum InputCheckedTiming : uint
	{
		/// <summary>
		/// チェックしません
		/// </summary>
		None = 0,
		/// <summary>
		/// 抜けるときにチェック（イベントをキャンセルできます）
		/// </summary>
		Validating,
	}

	public class CustomTextBox : System.Windows.Forms.TextBox
	{
		/// <summary>
		/// Windows message id of a paste request; WndProc drops it when canPaste is false.
		/// </summary>
		private const int WM_PASTE = 0x302;
		// 各種プロパティ
		private ErrorProvider errorProvider;
		private InputCheckedKind checkedKind = InputCheckedKind.None;
		private InputCheckedTiming checkedTiming = InputCheckedTiming.None;
		private bool canEmpty = true;
		private bool canPaste = true;
		private bool allowMinus = false;
		private int decimalPlace = 0;
		private bool usedLimit = false;
		/// <summary>
		/// Inclusive bounds, used only by the Decimal check and only when usedLimit is true.
		/// </summary>
		private decimal maxValue = 0;
		private decimal minValue = 0;

		public CustomTextBox()
		{
		}
		protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
		{
			// タイミングがバリデート中でなければ基本クラスのイベントを動かして抜ける
			if (this.checkedTiming != InputCheckedTiming.Validating)
			{
				base.OnValidating(e);
				return;
			}
			string errMsg;
			// Every success path returns an empty message, so SetError below also clears an icon
			// left by an earlier failure.
			bool isValid = InputCheck(out errMsg);

			// The provider is created on the first check and disposed in Dispose.
			if (this.errorProvider == null)
			{
				this.errorProvider = new ErrorProvider();
			}
			this.errorProvider.SetError(this, errMsg);

			if (isValid)
			{
				base.OnValidating(e);
				return;
			}
			// Cancelling keeps focus in the box, and base.OnValidating is not called, so
			// Validating subscribers do not run for invalid input.
			e.Cancel = true;
		}

		protected override void OnLeave(EventArgs e)
		{
			// Text that is not an Int32, e.g. pasted letters or a value above Int32.MaxValue, is
			// left as it is for validation to report.
			int value;
			if (this.CheckedKind == InputCheckedKind.Currency && Int32.TryParse(this.Text, out value))
			{
				// 通貨表記の場合は、最後に通貨の形式に変換する
				this.Text = value.ToString("C");
			}

			base.OnLeave(e);
		}

		/// <summary>
		/// Strips the currency mark and thousands separators on entry so only digits are edited,
		/// e.g. "￥1,234" becomes "1234" in Japanese culture.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			if (this.CheckedKind == InputCheckedKind.Currency)
			{
				// 通貨表記を消す
				int idx = this.Text.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.CurrencySymbol);
				if (idx >= 0)
				{
					// Removes the one character at the symbol's index, then every comma.
					this.Text = this.Text.Remove(idx, 1).Replace(@",", string.Empty);
				}
			}
			base.OnEnter(e);
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{

			// Setting Handled discards the character before it reaches Text; backspace is let
			// through so deletion still works.
			if (this.CheckedKind == InputCheckedKind.Currency)
			{
				// 通貨
				// 数字とバックスペースだけ
				if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b')
				{
					e.Handled = true;
				}
			} 
			else if (this.CheckedKind == InputCheckedKind.Integer)
			{
				// 整数
				if (this.allowMinus && e.KeyChar == '-')
				{
					// マイナスが許可されているとき
					if (this.SelectionStart != 0 || this.Text.IndexOf("-") >= 0)
					{
						// －の押下で２文字以上になる場合、または－が含まれている場合
						e.Handled = true;
					}
				}
				else
				{
					// When allowMinus is false, '-' arrives here and is rejected as a non-digit.
					if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b')
					{
						e.Handled = true;
					}
				}
			}
			else if (this.CheckedKind == InputCheckedKind.Decimal)
			{
				// 少数
				if (this.allowMinus && e.KeyChar == '-')
				{
					// マイナスが許可されているとき
					if (this.SelectionStart != 0 || this.Text.IndexOf("-") >= 0)
					{
						// －の押下で２文字以上になる場合、または－が含まれている場合
						e.Handled = true;
					}
				}
				else if (e.KeyChar == '.')
				{
					// With a leading minus, a dot is dropped if Text already has a dot, if Text is
					// only "-", or if the caret is at index 0 or 1. So "-5" with the caret at 2
					// becomes "-5.", while "-" becomes nothing new.
					if (this.Text.StartsWith("-"))
					{
						// マイナスから始まっている場合
						if (this.Text.IndexOf(".") >= 0 || this.Text.Length == 1 || this.SelectionStart <= 1)
						{
							// 途中にドットがある場合&２文字だけ入っている場合&先頭が－の場合は打ち消す
							e.Handled = true;
						}
					}
					else
					{
						// Without a minus, a dot is dropped if a dot exists, if Text is empty, or
						// if the caret is at index 0, so at least one character always precedes
						// the dot.
						if (this.Text.IndexOf(".") >= 0 || this.Text.Length == 0 || this.SelectionStart <= 0)
						{
							// 途中にドットがある場合&何も入っていない場合&先頭にドットを押された場合
							e.Handled = true;
						}
					}
				}
				else
				{
					if (e.KeyChar < '0' || e.KeyChar > '9')
					{
						if (e.KeyChar != '\b')
						{
							e.Handled = true;
						}
					}
				}
			}
			// The base handler runs even when Handled is set, so KeyPress subscribers still get
			// the event and can read Handled.
			base.OnKeyPress(e);
		}


		protected override void Dispose(bool disposing)
		{
			// Disposes the provider created lazily in OnValidating.
			if (this.errorProvider != null) this.errorProvider.Dispose();
			base.Dispose(disposing);
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// ペーストが許可されていないのでペーストコマンド（Ctrl+V）を渡さない
			if (m.Msg == WM_PASTE && !this.canPaste)
			{
				// Returning without calling base swallows the message, so the paste never happens;
				// every other message goes on to base.WndProc.
				return;
			}

			base.WndProc(ref m);
		}

		#region プロパティ
		[DefaultValue(InputCheckedKind.None)]
		[Bindable(true)]
		[Category("追加プロパティ 入力チェック")]
		[Description("入力チェックの種類")]
		public InputCheckedKind CheckedKind
		{
			get { return checkedKind; }
			set { checkedKind = value; }
		}

		[DefaultValue(InputCheckedTiming.None)]
		[Bindable(true)]
		[Category("追加プロパティ 入力チェック")]
		[Description("入力チェックの種類")]
		public InputCheckedTiming CheckedTiming
		{
			get { return checkedTiming; }
			set { checkedTiming = value; }
		}

		[DefaultValue(true)]
		[Bindable(true)]
		[Category("追加プロパティ 入力制限")]
		[Description("空白の許可")]
		public bool CanEmpty
		{
			get { return canEmpty; }
			set { canEmpty = value; }
		}


		[DefaultValue(true)]
		[Bindable(true)]
		[Category("追加プロパティ 入力制限")]
		[Description("貼り付けの許可")]
		public bool CanPaste
		{
			get { return canPaste; }
			set { canPaste = value; }
		}

		[DefaultValue(false)]
		[Bindable(true)]
		[Category("追加プロパティ 入力制限")]
		[Description("マイナスの許容\nInputCheckedがIntegerまたはDecimalのときのみ")]
		public bool AllowMinus
		{
			get { return allowMinus; }
			set { allowMinus = value; }
		}

		/// <summary>
		/// 小数点以下の桁数を返します。0の場合は整数になります。
		/// InputCheckedKindがDecimalのときのみ。
		/// </summary>
		[DefaultValue(true)]
		[Bindable(true)]
		[Category("追加プロパティ 入力制限")]
		[Description("小数点以下の桁数\nInputCheckedがDecimalのときのみ")]
		public int DecimalPlace
		{
			get { return decimalPlace; }
			set { decimalPlace = value; }
		}

		[DefaultValue(false)]
		[Bindable(true)]
		[Category("追加プロパティ 入力制限")]
		[Description("上限値、下限値を使用するか\nInputCheckedがDecimalのときのみ")]
		public bool UsedLimit
		{
			get { return usedLimit; }
			set { usedLimit = value; }
		}

		[DefaultValue(true)]
		[Bindable(true)]
		[Category("追加プロパティ 入力制限")]
		[Description("入力上限値\nUsedLimitが有効かつInputCheckedがDecimalのときのみ")]
		public decimal MaxValue
		{
			get { return maxValue; }
			set { maxValue = value; }
		}

		[DefaultValue(true)]
		[Bindable(true)]
		[Category("追加プロパティ 入力制限")]
		[Description("入力下限値\nUsedLimitが有効かつInputCheckedがDecimalのときのみ")]
		public decimal MinValue
		{
			get { return minValue; }
			set { minValue = value; }
		}

		/// <summary>
		/// 通貨の型を返します。（Integer型です）
		/// InputCheckedKindがCurrencyのときのみ。
		/// </summary>
		[Browsable(false)]
		public Int32 CurrencyValue
		{
			get
			{
				// Strips the symbol and commas and parses the rest: "￥1,234" gives 1234. Empty
				// Text or a kind other than Currency gives 0. Text that Int32.Parse cannot read
				// throws.
				if (this.CheckedKind == InputCheckedKind.Currency && this.Text.Length != 0)
				{
					// 通貨から数値への変換
					int idx = this.Text.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.CurrencySymbol);
					string strMoney = string.Empty;
					if (idx >= 0)
					{
						strMoney = this.Text.Remove(idx, 1).Replace(@",", string.Empty);
					}
					else
					{
						strMoney = this.Text;
					}

					return Int32.Parse(strMoney);
				}

				return 0;
			}
			set
			{
				// Ignored unless the kind is Currency.
				if (this.CheckedKind == InputCheckedKind.Currency)
				{
					this.Text = value.ToString("C");
				}
			}
		}

		
		#endregion

		#region 入力チェックメソッド
		/// <summary>
		/// 入力チェックメソッド。
		/// 入力項目についての判定を行います。
		/// </summary>
		/// <param name="errorMessage">
		/// エラーメッセージ。
		/// エラー時に使用するためのエラーメッセージが返されます。
		/// </param>
		/// <returns>
		/// 判定結果（True：正常。False：異常）。
		/// </returns>
		public bool InputCheck(out string errorMessage)
		{
			// An empty message is the success signal that OnValidating passes to SetError.
			errorMessage = string.Empty;
			// 結果のフラグ
			bool isValid = false;

			// 何もしない
			if (this.checkedKind == InputCheckedKind.None)
			{
				return true;
			}

			// 空白チェック
			// 空白が許可されている場合で、空白が入力されていたら正常として抜ける
			if (this.canEmpty && this.Text.Length == 0)
			{
				return true;
			}

			Regex re;

			string reg = string.Empty;

			switch (this.checkedKind)
			{
				case InputCheckedKind.FullSize:
				{ // 全角チェック
					// Under Shift_JIS a full-width character takes 2 bytes and a half-width one
					// takes 1. "あい" is 2 characters and 4 bytes, so it passes; "あa" is 2
					// characters and 3 bytes, so it fails. CRLF pairs are removed first so that
					// line breaks in multiline text don't count.
					int charCount = this.Text.Replace("\r\n", string.Empty).Length;
					int byteCount = System.Text.Encoding.GetEncoding("Shift_JIS").GetByteCount(this.Text.Replace("\r\n", string.Empty));
					if (byteCount != charCount * 2)
					{
						errorMessage = "全角で入力してください。";
						break;
					}

					isValid = true;
					break;
				}
				case InputCheckedKind.Integer:
				{ // 整数チェック
					if (this.allowMinus)
					{
						reg = @"^-?[0-9]+$";
					}
					else
					{
						reg = @"^[0-9]+$";
					}
					re = new Regex(reg);
					if (!re.IsMatch(this.Text))
					{
						errorMessage = "整数のみ入力してください";
						break;
					}

					isValid = true;
					break;
				}
				case InputCheckedKind.FullSizeKatakana:
				{ // カタカナチェック（全角）
					re = new Regex(@"^[ァ-ヴ!ー]+$");
					if (!re.IsMatch(this.Text))
					{
						errorMessage = "全角カタカナのみ入力してください";
						break;
					}

					isValid = true;
					break;
				}
				case InputCheckedKind.HalfSizeKatakana:
				{ // カタカナチェック（半角）
					re = new Regex(@"^[ｱ-ﾞ]+$");
					if (!re.IsMatch(this.Text))
					{
						errorMessage = "半角カタカナのみ入力してください";
						break;
					}
					isValid = true;
					break;
				}
				case InputCheckedKind.Hiragana:
				{ // ひらがなチェック
					re = new Regex(@"^[ぁ-ん!ー]+$");
					if (!re.IsMatch(this.Text))
					{
						errorMessage = "ひらがなのみ入力してください";
						break;
					}
					isValid = true;
					break;
				}
				case InputCheckedKind.ZipCode:
				{ // 郵便番号チェック
					// "123-4567" matches; "1234567" fails because the hyphen is required.
					re = new Regex(@"^[0-9]{3}[-][0-9]{4}$");
					if (!re.IsMatch(this.Text))
					{
						errorMessage = "郵便番号を入力してください";
						break;
					}
					isValid = true; 
					break;
				}
				case InputCheckedKind.Decimal:
				{
					// 少数チェック
					if (this.decimalPlace == 0)
					{
						// With no decimal places, the check is the same as the Integer pattern.
						reg = this.allowMinus ? @"^-?[0-9]+$" : @"^[0-9]+$";
					}
					else
					{
						// With DecimalPlace 2 and allowMinus, the pattern is
						// "^-?[0-9]+([.]?[0-9]{0,2})?$". It matches "12", "12.5" and "-3.25", but
						// not "1.234" or ".5".
						reg = string.Format(@"^{0}{1}{2}{3}",
								this.allowMinus ? @"-?" : string.Empty,
								@"[0-9]+([.]?[0-9]{0,",
								this.decimalPlace,
								@"})?$");
					}
					re = new Regex(reg);
					if (!re.IsMatch(this.Text))
					{
						errorMessage = string.Format(@"小数点以下が{0}桁以下の実数を入力してください", this.decimalPlace);
						break;
					}

					if (this.decimalPlace != 0)
					{
						// ドットを含む場合、指定桁数までテキストを00で文字列を補って表示する
						string format = string.Format(@"F{0}", this.decimalPlace);
						// Validation changes Text here: with 2 places, "12.5" becomes "12.50" and
						// "7" becomes "7.00".
						this.Text = System.Convert.ToDecimal(this.Text).ToString(format);
					}
					if (this.usedLimit)
					{
						// The bounds are inclusive and are read from the rewritten Text. With min
						// 0 and max 100, "100.00" passes and "100.01" fails.
						if (System.Convert.ToDecimal(this.Text) > this.maxValue ||
							System.Convert.ToDecimal(this.Text) < this.minValue)
						{
							errorMessage = string.Format("入力範囲は {0} ～ {1} です。", this.minValue, this.maxValue);
							break;
						}
					}
					isValid = true;
					break;
				}
				case InputCheckedKind.Tel:
				{ // 電話番号チェック
					// Groups of 2–5, 1–4 and 4 digits joined by hyphens: "03-1234-5678" matches.
					re = new Regex(@"^[0-9]{2,5}-[0-9]{1,4}-[0-9]{4}$");
					if (!re.IsMatch(this.Text))
					{
						errorMessage = "電話番号を入力してください";
						break;
					}
					isValid = true;
					break;
				}
				case InputCheckedKind.Currency:
				{ // 通貨表記
					// Uses the same stripping as CurrencyValue.
					int idx = this.Text.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.CurrencySymbol);
					string strMoney = string.Empty;
					if (idx >= 0)
					{
						strMoney = this.Text.Remove(idx, 1).Replace(@",", string.Empty);
					}
					else
					{
						strMoney = this.Text;
					}
					re = new Regex(@"^[0-9]+$");
					int value;
					// The regex rejects signs and spaces that TryParse would accept, and TryParse
					// rejects values above Int32.MaxValue, such as "3000000000", so a value that
					// passes can always be read by CurrencyValue.
					if (!re.IsMatch(strMoney) || !Int32.TryParse(strMoney, out value))
					{
						errorMessage = "通貨表記にしてください。";
						break;
					}
					isValid = true;
					break;
				}
			}

			// Every failing case breaks out before setting isValid, so the flag is false exactly
			// when errorMessage has been filled.
			return isValid;
		}


		#endregion
	}
}
