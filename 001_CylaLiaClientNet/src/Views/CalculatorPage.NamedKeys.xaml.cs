/*
 * Runs a calculator page on which OperationButton shows the expression being typed and
 * ResultButton shows its evaluated value. ApplyBindings first binds both labels and every key's
 * Command and CommandParameter to view model properties. The constructor then attaches a nested
 * chain of BindingContextChanged handlers. Once a button has a CalculatorViewModel context, its
 * handler either assigns a command property on that view model (clear, digits, back) or sets the
 * button's Command directly (operation, result, operators, dot, equals). Every key handler reads
 * and rewrites OperationButton.Text as shared state. The operator and equals keys pass that text
 * to CalculateResult, which evaluates one two-number expression with float arithmetic.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.Input;
using CylaLia.Client.Net.ViewModels;

namespace CylaLia.Client.Net.Views;

public partial class CalculatorPage : ContentPage
{	
	/// <summary>
	/// Builds the page, applies the bindings, then attaches the handler chain. No command defined
	/// here can run until some button's BindingContext changes after construction.
	/// </summary>
	public CalculatorPage()
	{
		// InitializeComponent creates the named buttons from the page's XAML, so it has to run
		// before ApplyBindings and before any handler touches those fields.
		InitializeComponent();
		// Bindings are set up first. The direct Text and Command assignments in the handlers below
		// only happen later, when a BindingContext change raises them.
		ApplyBindings();
		// Every other subscription in the constructor sits inside this handler, so the chain
		// starts only when OperationButton's context changes. Each time this handler fires, it
		// attaches one more ResultButton handler.
		OperationButton.BindingContextChanged += (s, e) =>
		{
            // The label is seeded from the view model's OperationText. If the context is not a
            // CalculatorViewModel, the as-cast yields null and Text becomes null.
            OperationButton.Text = (OperationButton.BindingContext as CalculatorViewModel)?.OperationText;
			// This command writes its string parameter into the label. A null parameter keeps the
			// current text through the ?? fallback.
			OperationButton.Command = new RelayCommand<string>(text =>
			{
				OperationButton.Text = text ?? OperationButton.Text;
			});
			// The ResultButton handler is attached only after OperationButton's context has
			// changed. A ResultButton context change that happened earlier runs no handler from
			// this page.
			ResultButton.BindingContextChanged += (s, e) =>
			{
                // ResultButton starts from CalcResult, the same property ApplyBindings binds its
                // Text to two-way.
                ResultButton.Text = (ResultButton.BindingContext as CalculatorViewModel)?.CalcResult;
				// Pressing the result forwards to the view model's CopyCommand with a null
				// parameter and ignores its own string argument. The null-conditional operators
				// skip the call when the context or the command is missing.
				ResultButton.Command = new RelayCommand<string>(text =>
				{
					(ResultButton.BindingContext as CalculatorViewModel)?.CopyCommand?.Execute(null);
				});
				// Assigns the view model's ClearButtonCommand, the property that ApplyBindings
				// binds ClearButton.Command to. The as-cast result is dereferenced directly, so
				// this handler needs the context to be a CalculatorViewModel.
				ClearButton.BindingContextChanged += (s, e) =>
				{                    (ClearButton.BindingContext as CalculatorViewModel).ClearButtonCommand = new RelayCommand<string>(text =>
                    {
                        // Both labels return to "0", the exact value the digit handlers test for
                        // when they decide to replace the text rather than append to it.
                        ResultButton.Text = "0";
                        OperationButton.Text = "0";
                    });
					// CalcButtonCommand is one property shared by every key bound in
					// ApplyBindings, digits, dot and equals alike. Only the digit handlers assign
					// it, and the dot and equals keys set their own Command.
					ZeroButton.BindingContextChanged += (s, e) =>
					{
                        (ZeroButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                        {
                            // A lone "0" is replaced, not extended. With Text "0", a key whose
                            // Text is "5" gives "5" instead of "05".
                            if (OperationButton.Text == "0")
                            {
                                OperationButton.Text = text;
                            }
                            else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                            {
                                // After an equals sign, typing restarts from the last whole-number
                                // result. Text "3+4=" with ResultButton "7" and key text "2" gives
                                // "72". int.TryParse fails for a result such as "3.5", and the key
                                // then falls through to the branches below.
                                OperationButton.Text = number + text;
                            }
                            else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                            {
                                // && binds tighter than ||, so Length > 0 guards only the '+'
                                // test. Inside this branch Text always holds an operator, so it is
                                // not empty when Last() is read.
                                if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                || OperationButton.Text.Last() == '-' 
                                || OperationButton.Text.Last() == '*' 
                                || OperationButton.Text.Last() == '/')
                                {
                                    // Both arms append the key text. "3+" with key text "4" gives
                                    // "3+4", and "3+4" with key text "1" gives "3+41".
                                    OperationButton.Text += text;
                                }
                                else
                                {
                                    OperationButton.Text += text ;
                                }
                            }
                            else if (OperationButton.Text.Length == 0)
                            {
                                // An empty Text simply takes the key text as its first character.
                                OperationButton.Text += text;
                            }
                            else
                            {
                                // Remaining text with no operator grows to the right: "12" with
                                // key text "3" gives "123".
                                OperationButton.Text += text;
                            }
                        });
						// Attached only after ZeroButton's context has changed. It overwrites the
						// same CalcButtonCommand property with a handler whose branches match the
						// zero key's, so keys bound to that property behave alike whichever
						// handler ran last.
						FirstButton.BindingContextChanged += (s, e) =>
						{
                            (FirstButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                            {
                                // The "0" check is an exact string match. Text such as "0+" or
                                // "0.5" is not replaced and goes to the later branches.
                                if (OperationButton.Text == "0")
                                {
                                    OperationButton.Text = text;
                                }
                                else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                {
                                    // int.TryParse accepts a signed result. A result of "-4" with
                                    // key text "1" gives "-41".
                                    OperationButton.Text = number + text;
                                }
                                else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                {
                                    if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                    || OperationButton.Text.Last() == '-' 
                                    || OperationButton.Text.Last() == '*' 
                                    || OperationButton.Text.Last() == '/')
                                    {
                                        OperationButton.Text += text;
                                    }
                                    else
                                    {
                                        OperationButton.Text += text ;
                                    }
                                }                                
                                else if (OperationButton.Text.Length == 0)
                                {
                                    OperationButton.Text += text;
                                }
                                else
                                {
                                    OperationButton.Text += text;
                                }
                            });
							// Subscribed from inside FirstButton's handler, so it runs only after
							// both ZeroButton and FirstButton have had a context change.
							SecondButton.BindingContextChanged += (s, e) =>
							{
                                (SecondButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                {
                                    // Text is "0" after Clear, or after Back removes the last
                                    // character. In both cases the key text becomes the whole
                                    // expression.
                                    if (OperationButton.Text == "0")
                                    {
                                        OperationButton.Text = text;
                                    }
                                    else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                    {
                                        // int.TryParse is called without a culture argument, so it
                                        // reads ResultButton.Text with the current culture's
                                        // integer rules.
                                        OperationButton.Text = number + text;
                                    }
                                    else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                    {
                                        if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                        || OperationButton.Text.Last() == '-' 
                                        || OperationButton.Text.Last() == '*' 
                                        || OperationButton.Text.Last() == '/')
                                        {
                                            OperationButton.Text += text;
                                        }
                                        else
                                        {
                                            OperationButton.Text += text;
                                        }
                                    }                                        
                                    else if (OperationButton.Text.Length == 0)
                                    {
                                        OperationButton.Text += text;
                                    }
                                    else
                                    {
                                        OperationButton.Text += text;
                                    }
                                });
								// One level deeper in the chain. This handler again assigns
								// CalcButtonCommand on its own button's view model, and the
								// as-cast is dereferenced without a null check.
								ThirdButton.BindingContextChanged += (s, e) =>
								{
                                    (ThirdButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                    {
                                        // == on strings compares ordinally, so " 0" or "00" do not
                                        // count as the cleared state.
                                        if (OperationButton.Text == "0")
                                        {
                                            OperationButton.Text = text;
                                        }
                                        else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                        {
                                            // number + text is string concatenation after the int
                                            // is turned into text, not arithmetic. A result of 7
                                            // and key text "3" give "73".
                                            OperationButton.Text = number + text;
                                        }
                                        else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                        {
                                            // A leading minus counts as an operator in this test.
                                            // "-5" with key text "2" takes this branch and becomes
                                            // "-52".
                                            if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                            || OperationButton.Text.Last() == '-' 
                                            || OperationButton.Text.Last() == '*' 
                                            || OperationButton.Text.Last() == '/')
                                            {
                                                OperationButton.Text += text;
                                            }
                                            else
                                            {
                                                OperationButton.Text += text;
                                            }
                                        }                                        
                                        else if (OperationButton.Text.Length == 0)
                                        {
                                            OperationButton.Text += text;
                                        }
                                        else
                                        {
                                            OperationButton.Text += text;
                                        }
                                    });
									// Attached inside ThirdButton's handler. If any earlier
									// handler in this chain were removed, every subscription
									// nested below it would also stop being attached.
									FourthButton.BindingContextChanged += (s, e) =>
									{
                                        (FourthButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                        {
                                            // Branches are tried top to bottom, and the first
                                            // match wins.
                                            if (OperationButton.Text == "0")
                                            {
                                                OperationButton.Text = text;
                                            }
                                            else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                            {
                                                OperationButton.Text = number + text;
                                            }
                                            else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                            {
                                                // Last() is the LINQ extension over the string's
                                                // characters, so it returns the final char of the
                                                // expression.
                                                if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                                || OperationButton.Text.Last() == '-' 
                                                || OperationButton.Text.Last() == '*' 
                                                || OperationButton.Text.Last() == '/')
                                                {
                                                    OperationButton.Text += text;
                                                }
                                                else
                                                {
                                                    OperationButton.Text += text;
                                                }
                                            }                                           
                                            else if (OperationButton.Text.Length == 0)
                                            {
                                                OperationButton.Text += text;
                                            }
                                            else
                                            {
                                                OperationButton.Text += text;
                                            }
                                        });
										// Fifth level of nesting. It runs only once ZeroButton
										// through FourthButton have each had their context
										// changed, in that order.
										FifthButton.BindingContextChanged += (s, e) =>
										{
                                            (FifthButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                            {
                                                // Branch order matters here. The "=" test comes
                                                // before the operator test, so text holding both '='
                                                // and an operator restarts from the result instead
                                                // of appending.
                                                if (OperationButton.Text == "0")
                                                {
                                                    OperationButton.Text = text;
                                                }
                                                else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                                {
                                                    OperationButton.Text = number + text;
                                                }
                                                else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                                {
                                                    if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                                    || OperationButton.Text.Last() == '-' 
                                                    || OperationButton.Text.Last() == '*' 
                                                    || OperationButton.Text.Last() == '/')
                                                    {
                                                        OperationButton.Text += text;
                                                    }
                                                    else
                                                    {
                                                        OperationButton.Text += text;
                                                    }
                                                }                                               
                                                else if (OperationButton.Text.Length == 0)
                                                {
                                                    OperationButton.Text += text;
                                                }
                                                else
                                                {
                                                    OperationButton.Text += text;
                                                }
                                            });
											// Subscribed from the fifth-key handler. Its command
											// has the same branches as the handlers above it.
											SixthButton.BindingContextChanged += (s, e) =>
											{
                                                (SixthButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                                {
                                                    if (OperationButton.Text == "0")
                                                    {
                                                        OperationButton.Text = text;
                                                    }
                                                    else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                                    {
                                                        OperationButton.Text = number + text;
                                                    }
                                                    else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                                    {
                                                        if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                                        || OperationButton.Text.Last() == '-' 
                                                        || OperationButton.Text.Last() == '*' 
                                                        || OperationButton.Text.Last() == '/')
                                                        {
                                                            OperationButton.Text += text;
                                                        }
                                                        else
                                                        {
                                                            OperationButton.Text += text;
                                                        }
                                                    }
                                                    else if (OperationButton.Text.Length == 0)
                                                    {
                                                        OperationButton.Text += text;
                                                    }
                                                    else
                                                    {
                                                        OperationButton.Text += text;
                                                    }
                                                });
												// This is the deepest enclosing level. The eighth
												// and ninth digit handlers, Back, the four operator
												// keys, dot and equals are all attached side by side
												// inside it, so all of them wait for this button's
												// context change.
												SeventhButton.BindingContextChanged += (s, e) =>
												{
                                                    (SeventhButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                                    {
                                                        if (OperationButton.Text == "0")
                                                        {
                                                            OperationButton.Text = text;
                                                        }
                                                        else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                                        {
                                                            OperationButton.Text = number + text;
                                                        }
                                                        else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                                        {
                                                            if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                                            || OperationButton.Text.Last() == '-' 
                                                            || OperationButton.Text.Last() == '*' 
                                                            || OperationButton.Text.Last() == '/')
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                            else
                                                            { 
                                                                OperationButton.Text += text; 
                                                            }
                                                        }                                                        
                                                        else if (OperationButton.Text.Length == 0)
                                                        {
                                                            OperationButton.Text += text;
                                                        }
                                                        else
                                                        {
                                                            OperationButton.Text += text;
                                                        }
                                                    });
													// Attached alongside the ninth-key subscription
													// rather than around it, so the two handlers do not
													// depend on each other.
													EightthButton.BindingContextChanged += (s, e) =>
													{
														(EightthButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                                        {
                                                            // A result of "10" with '=' in the expression and
                                                            // key text "5" gives "105".
                                                            if (OperationButton.Text == "0")
                                                            {
                                                                OperationButton.Text = text;
                                                            }
                                                            else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                                            {
                                                                OperationButton.Text = number + text;
                                                            }
                                                            else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                                            {
                                                                if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                                                || OperationButton.Text.Last() == '-' 
                                                                || OperationButton.Text.Last() == '*' 
                                                                || OperationButton.Text.Last() == '/')
                                                                {
                                                                    OperationButton.Text += text;
                                                                }
                                                                else
                                                                { 
                                                                    OperationButton.Text += text;
                                                                }
                                                            }                                                            
                                                            else if (OperationButton.Text.Length == 0)
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                            else
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                        });
													};
													// A sibling of the eighth-key subscription, attached
													// in the same run of the seventh-key handler.
													NinethButton.BindingContextChanged += (s, e) =>
													{
														(NinethButton.BindingContext as CalculatorViewModel).CalcButtonCommand = new RelayCommand<string>(text =>
                                                        {
                                                            // A trailing operator such as in "9*" goes to the
                                                            // operator branch and simply gets the key text
                                                            // added.
                                                            if (OperationButton.Text == "0")
                                                            {
                                                                OperationButton.Text = text;
                                                            }
                                                            else if (OperationButton.Text.Contains("=") && int.TryParse(ResultButton.Text, out int number))
                                                            {
                                                                OperationButton.Text = number + text;
                                                            }
                                                            else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
                                                            {
                                                                if (OperationButton.Text.Length > 0 && OperationButton.Text.Last() == '+' 
                                                                || OperationButton.Text.Last() == '-' 
                                                                || OperationButton.Text.Last() == '*' 
                                                                || OperationButton.Text.Last() == '/')
                                                                {
                                                                    OperationButton.Text += text;
                                                                }
                                                                else
                                                                { 
                                                                    OperationButton.Text += text; 
                                                                }
                                                            }                                                            
                                                            else if (OperationButton.Text.Length == 0)
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                            else
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                        });
													};
													// Assigns the view model's BackCommand, the property
													// that ApplyBindings binds BackButton.Command to.
													// The context must be a CalculatorViewModel.
													BackButton.BindingContextChanged += (s, e) =>
													{
														(BackButton.BindingContext as CalculatorViewModel).BackCommand = new RelayCommand<string>(text =>
														{
															// The length guard keeps Remove from receiving -1 on
															// an empty string, which would throw
															// ArgumentOutOfRangeException.
															if (OperationButton.Text.Length >= 1)
															{
																OperationButton.Text = OperationButton.Text.Remove(OperationButton.Text.Length - 1);
															}
															// An emptied expression is reset to "0" so that the
															// digit keys replace it. "12" becomes "1", and "5"
															// becomes "0" rather than empty.
															if (OperationButton.Text.Length == 0)
															{
																OperationButton.Text = "0";
															}
														});
													};
													// Each operator key sets its own Command rather than
													// the shared AddCommand.
													// That property is bound in ApplyBindings only to
													// OperationButton, whose Command the constructor
													// then replaces.
													PlusButton.BindingContextChanged += (s, e) =>
													{
														// Command is set directly on the button. Its
														// parameter is still the button's own Text, through
														// the CommandParameter binding in ApplyBindings.
														PlusButton.Command = new RelayCommand<string>(text =>
                                                        {
                                                            // Text.Count(Text.Contains) counts the characters of
                                                            // Text that occur in Text, which is every character,
                                                            // so this test amounts to Text.Length == 1 with no
                                                            // '='. Only a one-character expression such as "5"
                                                            // gets the operator appended directly.
                                                            if (!string.IsNullOrEmpty(OperationButton.Text) 
                                                            && OperationButton.Text.Count(OperationButton.Text.Contains) == 1 
                                                            && !OperationButton.Text.Contains("="))
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                            else
                                                            {
                                                                // Longer text is evaluated first, and the key text
                                                                // is appended to the result. "3+4" becomes "7", "12"
                                                                // stays "12", and "5+" is trimmed to "5", so
                                                                // pressing an operator key after another one
                                                                // replaces the trailing operator.
                                                                OperationButton.Text = CalculateResult(OperationButton.Text);
                                                                OperationButton.Text += text;
                                                            }
                                                        });
													};
													MinusButton.BindingContextChanged += (s, e) =>
													{
														MinusButton.Command = new RelayCommand<string>(text =>
                                                        { 
                                                            // Same test as the plus key. "0" has length 1, so a
                                                            // fresh expression gets the operator added straight
                                                            // to "0".
                                                            if (!string.IsNullOrEmpty(OperationButton.Text)
                                                            && OperationButton.Text.Count(OperationButton.Text.Contains) == 1 
                                                            && !OperationButton.Text.Contains("="))
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                            else
                                                            {
                                                                // A leading minus survives evaluation. "-8-3"
                                                                // becomes "-11" before the key text is added, and
                                                                // "-5" comes back unchanged.
                                                                OperationButton.Text = CalculateResult(OperationButton.Text);
                                                                OperationButton.Text += text;
                                                            }
                                                        });
													};
													MultiButton.BindingContextChanged += (s, e) =>
													{
														MultiButton.Command = new RelayCommand<string>(text =>
                                                        {
                                                            // Same one-character test as the other operator
                                                            // keys.
                                                            if (!string.IsNullOrEmpty(OperationButton.Text) 
                                                            && OperationButton.Text.Count(OperationButton.Text.Contains) == 1 
                                                            && !OperationButton.Text.Contains("="))
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                            else
                                                            {
                                                                // Float results print without a trailing ".0", so
                                                                // "2.5*4" continues from "10".
                                                                OperationButton.Text = CalculateResult(OperationButton.Text);
                                                                OperationButton.Text += text;
                                                            }
                                                        });
													};
													DivideButton.BindingContextChanged += (s, e) =>
													{
														DivideButton.Command = new RelayCommand<string>(text =>
                                                        {
                                                            // Same one-character test as the other operator
                                                            // keys.
                                                            if (!string.IsNullOrEmpty(OperationButton.Text)
                                                            && OperationButton.Text.Count(OperationButton.Text.Contains) == 1 
                                                            && !OperationButton.Text.Contains("="))
                                                            {
                                                                OperationButton.Text += text;
                                                            }
                                                            else
                                                            {
                                                                // CalculateResult returns "0" for a zero divisor, so
                                                                // "5/0" continues as "0" followed by the key text.
                                                                OperationButton.Text = CalculateResult(OperationButton.Text);
                                                                OperationButton.Text += text;
                                                            }
                                                        });
													};
													DotButton.BindingContextChanged += (s, e) =>
													{
														// The dot key toggles a trailing point and pads with
														// a zero after an operator, instead of always
														// appending.
														DotButton.Command = new RelayCommand<string>(text =>
														{
															// A trailing ".0" loses only its '0': "3.0" becomes
															// "3.", and a further press then removes the point.
															if (OperationButton.Text.EndsWith(".0"))
															{
																OperationButton.Text = OperationButton.Text.Remove(OperationButton.Text.Length - 1);
															}
															else if (OperationButton.Text.EndsWith("."))
															{
																// A trailing point is removed, so repeated presses
																// on "3" alternate between "3." and "3".
																OperationButton.Text = OperationButton.Text.Remove(OperationButton.Text.Length - 1);
															}
															else
															{
																// Right after an operator, a "0" is appended instead
																// of the key text. "3+" becomes "3+0", and a further
																// press gives "3+0." through the branch below.
																if (OperationButton.Text.EndsWith("+") || OperationButton.Text.EndsWith("-") || OperationButton.Text.EndsWith("*") || OperationButton.Text.EndsWith("/"))
																{
																	OperationButton.Text += "0";
																}
																else if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
																{
																	// When an operator is present, the key text is
																	// appended as is. For example, "3+2" becomes "3+2.".
																	OperationButton.Text += text;
																}
																else
																{
																	// With no operator, the key text is appended to the
																	// number, so a key text of "." turns "12" into
																	// "12.".
																	OperationButton.Text += text;
																}
															}
														});
													};
													EqualButton.BindingContextChanged += (s, e) =>
													{
														// Equals writes only ResultButton. OperationButton
														// keeps the expression, and since no '=' is added to
														// it, later digits keep appending to that
														// expression.
														EqualButton.Command = new RelayCommand<string>(text =>
														{
															// Text with no operator leaves ResultButton as it
															// was. A leading minus still passes this test, so
															// "-5" is evaluated and comes back as "-5".
															if (OperationButton.Text.Contains("+") || OperationButton.Text.Contains("-") || OperationButton.Text.Contains("*") || OperationButton.Text.Contains("/"))
															{
																// "9-4" shows "5", and "9/4" shows "2.25".
																ResultButton.Text = CalculateResult(OperationButton.Text);
															}
														});
													};
												};
											};
										};
									};
								};
							};
						};
					};
				};
			};
		};
	}

	/// <summary>
	/// Sets every binding the page uses. A binding given only a path resolves against each button's
	/// BindingContext.
	/// </summary>
	void ApplyBindings()
	{
		// The label's Text is the expression string that every key handler reads and rewrites.
		OperationButton.SetBinding(Button.TextProperty, new Binding(nameof(CalculatorViewModel.OperationText), BindingMode.TwoWay));
		// CalcResult backs ResultButton's label. The equals key overwrites that label, and the
		// digit keys read it back after '='.
		ResultButton.SetBinding(Button.TextProperty, new Binding(nameof(CalculatorViewModel.CalcResult), BindingMode.TwoWay));
		ClearButton.SetBinding(Button.CommandProperty, nameof(CalculatorViewModel.ClearButtonCommand));

		// Digits, operators, dot and equals all share CalcButtonCommand here. The operator, dot
		// and equals keys are later given their own Command in the constructor, which replaces
		// this binding.
		Button[] calcButtons =
		{
			ZeroButton, FirstButton, SecondButton, ThirdButton, FourthButton,
			FifthButton, SixthButton, SeventhButton, EightthButton, NinethButton,
			PlusButton, MinusButton, MultiButton, DivideButton, DotButton, EqualButton
		};
		// Each key gets two bindings: Command from the view model and CommandParameter from the
		// key itself.
		foreach (Button button in calcButtons)
		{
			button.SetBinding(Button.CommandProperty, nameof(CalculatorViewModel.CalcButtonCommand));
			// source: button makes the parameter follow this button's own Text rather than the
			// view model, so a handler receives the text of the key that was pressed.
			button.SetBinding(Button.CommandParameterProperty, new Binding(nameof(Button.Text), source: button));
		}

		// ResultButton's Command is bound to CopyCommand here. Its context handler later sets
		// Command to a RelayCommand that calls CopyCommand.
		ResultButton.SetBinding(Button.CommandProperty, nameof(CalculatorViewModel.CopyCommand));
		OperationButton.SetBinding(Button.CommandProperty, nameof(CalculatorViewModel.AddCommand));
		BackButton.SetBinding(Button.CommandProperty, nameof(CalculatorViewModel.BackCommand));
	}

	/// <summary>
	/// This evaluates an expression of two numbers around one operator. The operators are checked
	/// in the order +, -, *, /, and the first one that occurs exactly once, not counting a leading
	/// minus sign, is used. For example,
	/// "8/2" gives "4", and "-3+2" splits on '+' to give "-1". The numbers are parsed with
	/// float.Parse under the invariant culture, and the result is formatted the same way.
	/// </summary>
	string CalculateResult(string text)
    {
        string[] operatorsAdd = { "+" };
        string[] operatorsMinus = { "-" };
        string[] operatorsMulti = { "*" };
        string[] operatorsDivide = { "/" };
        // Holds the float answer of whichever arithmetic branch runs.
        float result;

        // A trailing operator is trimmed first, so "5+" is evaluated as "5". A piece that is not
        // a number makes float.Parse
        // throw FormatException.
        text = text.TrimEnd('+', '-', '*', '/');
        // All four splits are computed before any branch is chosen. The '+', '*' and '/' branches
        // then read pieces [0] and [1] of their own split.
        string[] numbersAdd = text.Split(operatorsAdd, StringSplitOptions.RemoveEmptyEntries);
        string[] numbersMinus = text.Split(operatorsMinus, StringSplitOptions.RemoveEmptyEntries);
        string[] numbersMulti = text.Split(operatorsMulti, StringSplitOptions.RemoveEmptyEntries);
        string[] numbersDivide = text.Split(operatorsDivide, StringSplitOptions.RemoveEmptyEntries);


        // Exactly one '+' is required. "1+2+3" skips this branch and, with no other single
        // operator, is returned unchanged.
        if (text.Contains("+") && text.Count(c => c == '+') == 1)
        {
            // Pieces [0] and [1] are the operands, so "1.5+2" adds 1.5 and 2 and gives 3.5.
            result = float.Parse(numbersAdd[0], CultureInfo.InvariantCulture) + float.Parse(numbersAdd[1], CultureInfo.InvariantCulture);
            // Invariant formatting keeps '.' as the decimal separator, matching how the operands
            // were parsed.
            return result.ToString(CultureInfo.InvariantCulture);
        }
        else if (text.LastIndexOf('-') > 0 && text.Count(c => c == '-') == (text.StartsWith("-") ? 2 : 1))
        {
            // LastIndexOf('-') > 0 rules out a lone leading minus, and the count allows an extra
            // '-' only at the start. "-8-3" splits at index 2 into "-8" and "3" and gives -11.
            result = float.Parse(text.Substring(0, text.LastIndexOf('-')), CultureInfo.InvariantCulture) - float.Parse(text.Substring(text.LastIndexOf('-') + 1), CultureInfo.InvariantCulture);
            return result.ToString(CultureInfo.InvariantCulture);
        }
        else if (text.Contains("*") && text.Count(c => c == '*') == 1)
        {
            // Needs exactly one '*', so "1.5*4" gives "6".
            result = float.Parse(numbersMulti[0], CultureInfo.InvariantCulture) * float.Parse(numbersMulti[1], CultureInfo.InvariantCulture);
            return result.ToString(CultureInfo.InvariantCulture);
        }
        else if (text.Contains("/") && text.Count(c => c == '/') == 1)
        {
            // The divisor is parsed first to test it, and only a positive divisor is divided by.
            if (float.Parse(numbersDivide[1], CultureInfo.InvariantCulture) > 0)
            {
                // "9/4" gives 2.25. Float precision applies to quotients that do not terminate in
                // binary.
                result = float.Parse(numbersDivide[0], CultureInfo.InvariantCulture) / float.Parse(numbersDivide[1], CultureInfo.InvariantCulture);
                return result.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // A zero divisor returns "0" instead of dividing, so "5/0" gives "0" rather than
                // float infinity.
                return "0";
            }
        }
        else
        {
            // With no usable operator, the trimmed text comes back as it is, so a plain number
            // such as "12" passes through unchanged.
            return text;
        }

    }
}
