/*
 * Converts between the text form of a retail navigation menu and a RetailMenu object tree.
 * LoadText reads lines in order: '#' lines are held as comments and attached to the next object,
 * '$' lines set top-level attributes, '@' lines open a menu, and other non-blank lines become
 * buttons of the most recent menu. Each rule break is thrown as a RetailMenuParsingException
 * carrying its position. CreateText writes a tree back in the same syntax, with FormatText and
 * ReadMenuButtonLineSegments encoding and decoding pipes inside button fields. GetMenuOnLine works
 * on raw lines to find the menu a line falls under.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvono.Base.Common.Enums;

namespace Lantetec.Domain.NavigationMenu
{
    public class RetailMenuParser
    {
        /// <summary>
        /// Marker that escapes a pipe inside a button field: the value 'a|b' is written as
        /// 'Argument|a|Argument|b', so the field separator stays unambiguous.
        /// </summary>
        private const string ARGUMENT_KEYWORD = "Argument";

        /// <summary>
        /// Lookup tables from enum member names to values, filled once by the static constructor;
        /// lookups use the default case-sensitive comparer, so 'item' does not match Item.
        /// </summary>
        private static readonly Dictionary<string, ButtonCommand> _buttonCommands;
        private static readonly Dictionary<string, ButtonAttribute> _buttonAttributes;
        
        static RetailMenuParser()
        {
            _buttonCommands = new Dictionary<string, ButtonCommand>();
            foreach (ButtonCommand button in Enum.GetValues(typeof(ButtonCommand)))
            {
                _buttonCommands.Add(button.ToString(), button);
            }
            
            _buttonAttributes = new Dictionary<string, ButtonAttribute>();
            foreach (ButtonAttribute button in Enum.GetValues(typeof(ButtonAttribute)))
            {
                _buttonAttributes.Add(button.ToString(), button);
            }
        }

        /// <summary>
        /// Parses menu text into a RetailMenu. Carriage returns are removed before splitting on
        /// newlines, so both CRLF and LF line endings work, and lines are numbered from 1 for error
        /// messages; null content throws at the Replace call.
        /// </summary>
        public static RetailMenu LoadText(string content)
        {
            List<string> tempLines = content.Replace("\r", "").Split('\n').ToList();
            List<FileLine> lines = new List<FileLine>(tempLines.Count);
            for (int i = 0; i < tempLines.Count; i++)
            {
                lines.Add(new FileLine
                {
                    Number = i + 1,
                    Text = tempLines[i]
                });
            }
            
            RetailMenu retailMenu = new RetailMenu();
            // Comments waiting for the next object; each branch that creates an object moves them
            // onto it and clears the list.
            List<Commentary> commentaries = new List<Commentary>();
            // The menu opened by the latest '@' line; buttons are added to it, and a button that
            // appears before any menu is rejected.
            Menu currentMenu = null;
            
            foreach (FileLine fileLine in lines)
            {
                string trimLine = fileLine.Text.Trim();
                
                // Comments at the very top become header comments as soon as the first non-comment
                // line, blank or not, is reached, so the first attribute or menu never receives
                // them. The check runs before blank lines are skipped and only while both the
                // header and the object list are still empty.
                if (!trimLine.StartsWith("#") && commentaries.Any() && !retailMenu.MenuObjects.Any() && !retailMenu.HeaderComments.Any())
                {
                    retailMenu.HeaderComments.AddRange(commentaries);
                    commentaries.Clear();
                }

                if (trimLine == string.Empty)
                    continue;

                if (trimLine.StartsWith("#"))
                {
                    commentaries.Add(new Commentary
                    {
                        Text = trimLine
                    });
                }
                else if (trimLine.StartsWith("$"))
                {
                    // Splits '$name=value' at '='; a value that itself contains '=' gives more
                    // than two parts and is rejected by the length check.
                    string[] splitted = trimLine.Substring(1).Split('=').Select(q => q.Trim()).ToArray();
                    if (splitted.Length != 2)
                        throw new RetailMenuParsingException($"Invalid attribute configuration. Expected format: $<attributeName>=<attributeValue>", fileLine.Number);

                    // Profile is the only attribute name accepted, and it may appear once and only
                    // before the first menu.
                    if (splitted[0] != "Profile")
                        throw new RetailMenuParsingException($"Unknown attribute name '{splitted[0]}'. Valid attributes: Profile", fileLine.Number);

                    if (string.IsNullOrEmpty(splitted[1]))
                        throw new RetailMenuParsingException($"Value of attribute '{splitted[0]}' must be specified", fileLine.Number);

                    if (retailMenu.MenuObjects.Any(o => o is Menu))
                        throw new RetailMenuParsingException($"Attribute configuration must be located before menu configurations", fileLine.Number);
                    
                    if (retailMenu.MenuObjects.Any(o => o is MenuAttribute a && a.AttributeName == splitted[0]))
                        throw new RetailMenuParsingException($"Configuration of attribute '{splitted[0]}' already exists", fileLine.Number);

                    MenuAttribute attribute = new MenuAttribute
                    {
                        AttributeName = splitted[0],
                        AttributeValue = splitted[1]
                    };
                    retailMenu.MenuObjects.Add(attribute);
                    attribute.Comments.AddRange(commentaries);
                    commentaries.Clear();
                }
                else if (trimLine.StartsWith("@"))
                {
                    // Splits a menu line on '|' into name and description, so neither may contain
                    // a pipe; menu names must be unique across the file.
                    string[] splitted = trimLine.Substring(1).Split('|').Select(q => q.Trim()).ToArray();
                    if (splitted.Length != 2)
                        throw new RetailMenuParsingException($"Invalid menu configuration. Expected format: @<menuName>|<menuDescription>", fileLine.Number);
                    
                    if (string.IsNullOrEmpty(splitted[0]))
                        throw new RetailMenuParsingException($"Menu name must be specified", fileLine.Number);

                    if (string.IsNullOrEmpty(splitted[1]))
                        throw new RetailMenuParsingException($"Description of menu '{splitted[0]}' must be specified", fileLine.Number);
                    
                    if (retailMenu.MenuObjects.Any(o => o is Menu m && m.Name == splitted[0]))
                        throw new RetailMenuParsingException($"Configuration of menu '{splitted[0]}' already exists", fileLine.Number);

                    Menu menu = new Menu
                    {
                        Name = splitted[0],
                        Description = splitted[1]
                    };
                    retailMenu.MenuObjects.Add(menu);
                    menu.Comments.AddRange(commentaries);
                    commentaries.Clear();
                    currentMenu = menu;
                }
                else
                {
                    // Splits the untrimmed text and decodes 'Argument' pairs back into single
                    // fields. Value holds the decoded text and EncodedValue the text as written,
                    // which GetColumn uses so reported columns match the source line.
                    LineSegment[] lineSegments = ReadMenuButtonLineSegments(fileLine.Text);
                    string[] splitted = lineSegments.Select(q => q.Value).ToArray();
                    string[] splittedEncoded = lineSegments.Select(q => q.EncodedValue).ToArray();
                    if (currentMenu == null)
                        throw new RetailMenuParsingException($"Menu button configuration does not belong to any menu configuration", fileLine.Number);

                    if (splitted.Length < 3)
                        throw new RetailMenuParsingException($"Invalid menu button configuration. Expected format: <number>|<function>|<definition>[|<atrributeName>|<attributeValue>]...", fileLine.Number);

                    // Button numbers must lie in 1-128 and be unique within their menu; the same
                    // number may recur in a different menu.
                    if (!int.TryParse(splitted[0], out int buttonNumber) || buttonNumber < 1 || buttonNumber > 128)
                        throw new RetailMenuParsingException($"Invalid button number '{splitted[0]}', must be an integer value in range 1-128", fileLine.Number, GetColumn(splittedEncoded, 0));
                    
                    if (currentMenu.MenuObjects.Any(o => o is MenuButton b && b.Number == buttonNumber))
                        throw new RetailMenuParsingException($"Button with button number '{buttonNumber}' already exists in menu {currentMenu.Name}", fileLine.Number, GetColumn(splittedEncoded, 0));
                    
                    // Function names are trimmed before lookup; the error lists every valid name
                    // sorted alphabetically.
                    if (!_buttonCommands.ContainsKey(splitted[1].Trim()))
                        throw new RetailMenuParsingException($"Unknown button function '{splitted[1]}'. Valid functions: {string.Join(", ", _buttonCommands.Keys.OrderBy(k => k))}", fileLine.Number, GetColumn(splittedEncoded, 1));
                    
                    if (string.IsNullOrEmpty(splitted[2].Trim()))
                        throw new RetailMenuParsingException($"Definition of function '{splitted[1]}' must be specified", fileLine.Number, GetColumn(splittedEncoded, 2));

                    MenuButton menuButton = new MenuButton
                    {
                        Number = buttonNumber,
                        Function = _buttonCommands[splitted[1].Trim()],
                        Definition = splitted[2]
                    };

                    List<string> specifiedAttributes = new List<string>();
                    
                    // Optional attributes follow as name/value pairs starting at field 3; for
                    // example, '5|Item|123|Price|2.50|Return|1' gives the pairs (Price, 2.50) and
                    // (Return, 1).
                    for (int i = 3; i < splitted.Length; i += 2)
                    {
                        // An empty name in the final field is ignored, which tolerates a trailing
                        // pipe such as '5|Item|123|'.
                        if (string.IsNullOrEmpty(splitted[i].Trim()) && i == splitted.Length - 1)
                            continue;

                        if (string.IsNullOrEmpty(splitted[i].Trim()))
                            throw new RetailMenuParsingException($"Attribute name must be specified.", fileLine.Number, GetColumn(splittedEncoded, i));
                        if (!_buttonAttributes.ContainsKey(splitted[i].Trim()))
                            throw new RetailMenuParsingException($"Unknown attribute '{splitted[i]}'. Valid attributes: {string.Join(", ", _buttonAttributes.Keys.OrderBy(k => k))}", fileLine.Number, GetColumn(splittedEncoded, i));
                        if (specifiedAttributes.Contains(splitted[i].Trim()))
                            throw new RetailMenuParsingException($"Attribute '{splitted[i]}' is already specified", fileLine.Number, GetColumn(splittedEncoded, i));
                        // A name in the last field has no value slot; for example,
                        // '5|Item|123|Text' fails here.
                        if (i + 1 > splitted.Length - 1)
                            throw new RetailMenuParsingException($"Value of attribute '{splitted[i]}' is missing", fileLine.Number, GetColumn(splittedEncoded, i));
                        // Text is the one attribute whose value may be empty.
                        if (string.IsNullOrEmpty(splitted[i + 1].Trim()) && splitted[i] != "Text")
                            throw new RetailMenuParsingException($"Value of attribute '{splitted[i]}' must be specified", fileLine.Number, GetColumn(splittedEncoded, i + 1));

                        switch (_buttonAttributes[splitted[i].Trim()])
                        {
                            case ButtonAttribute.Parameter:
                                if (menuButton.Function != ButtonCommand.App)
                                    throw new RetailMenuParsingException($"Attribute 'Parameter' is allowed only for following button functions: {ButtonCommand.App}", fileLine.Number, GetColumn(splittedEncoded, i + 1));

                                menuButton.Parameter = splitted[i + 1].Trim();
                                break;

                            case ButtonAttribute.Text:
                                menuButton.Text = splitted[i + 1].Trim();
                                break;

                            case ButtonAttribute.IconId:
                                if (!int.TryParse(splitted[i + 1], out int iconId) || iconId < 1)
                                    throw new RetailMenuParsingException($"Invalid icon id '{splitted[i + 1]}', must be a positive integer value", fileLine.Number, GetColumn(splittedEncoded, i + 1));

                                menuButton.IconId = iconId;
                                break;

                            case ButtonAttribute.IconName:
                                menuButton.IconName = splitted[i + 1].Trim();
                                break;

                            case ButtonAttribute.Price:
                                // Price and Return are accepted only for the Item, AltItemId and
                                // Barcode functions; the function is checked before the value is
                                // parsed.
                                if (menuButton.Function != ButtonCommand.Item && menuButton.Function != ButtonCommand.AltItemId && menuButton.Function != ButtonCommand.Barcode)
                                    throw new RetailMenuParsingException($"Attribute 'Price' is allowed only for following button functions: {ButtonCommand.AltItemId}, {ButtonCommand.Barcode}, {ButtonCommand.Item}", fileLine.Number, GetColumn(splittedEncoded, i + 1));


                                if (!DecimalTryParse(splitted[i + 1], out decimal price))
                                    throw new RetailMenuParsingException($"Invalid price '{splitted[i + 1]}', must be a numeric value", fileLine.Number, GetColumn(splittedEncoded, i + 1));

                                menuButton.Price = price;
                                break;

                            case ButtonAttribute.MessageId:
                                if (!int.TryParse(splitted[i + 1], out int messageId) || messageId < 1)
                                    throw new RetailMenuParsingException($"Invalid message id '{splitted[i + 1]}', must be a positive integer value", fileLine.Number, GetColumn(splittedEncoded, i + 1));

                                menuButton.MessageId = messageId;
                                break;

                            case ButtonAttribute.Return:
                                if (menuButton.Function != ButtonCommand.Item && menuButton.Function != ButtonCommand.AltItemId && menuButton.Function != ButtonCommand.Barcode)
                                    throw new RetailMenuParsingException($"Attribute 'Return' is allowed only for following button functions: {ButtonCommand.AltItemId}, {ButtonCommand.Barcode}, {ButtonCommand.Item}", fileLine.Number, GetColumn(splittedEncoded, i + 1));

                                // Return accepts only the literal 0 or 1 and stores it as a
                                // boolean.
                                if (splitted[i + 1].Trim() != "0" && splitted[i + 1].Trim() != "1")
                                    throw new RetailMenuParsingException($"Invalid value '{splitted[i + 1]}' for attribute 'Return', must be 0 or 1", fileLine.Number, GetColumn(splittedEncoded, i + 1));

                                menuButton.Return = splitted[i + 1].Trim() == "1";
                                break;
                        }
                            
                        // Recorded after the value is applied, so a later repeat of the same name
                        // on this line is caught by the Contains check above.
                        specifiedAttributes.Add(splitted[i].Trim());
                    }
                    
                    currentMenu.MenuObjects.Add(menuButton);
                    menuButton.Comments.AddRange(commentaries);
                    commentaries.Clear();
                }
            }
            
            // Comments left after the last object become footer comments.
            retailMenu.FooterComments.AddRange(commentaries);
            commentaries.Clear();

            return retailMenu;
        }
        
        /// <summary>
        /// Writes a RetailMenu back to text in the syntax LoadText reads: header comments, then
        /// each top-level object preceded by its comments and followed by its buttons when it is a
        /// menu, then footer comments.
        /// </summary>
        public static string CreateText(RetailMenu retailMenu)
        {
            StringBuilder builder = new StringBuilder();
            
            retailMenu.HeaderComments.ForEach(hc => builder.AppendLine(FormatMenuObject(hc)));
            // Separates the header from the first object's own comments with a blank line.
            if (retailMenu.HeaderComments.Any() && retailMenu.MenuObjects.Any() && retailMenu.MenuObjects.First().Comments.Any())
                builder.AppendLine();
            
            for (int i = 0; i < retailMenu.MenuObjects.Count; i++)
            {
                MenuObject menuObject = retailMenu.MenuObjects[i];
                // Puts a blank line before any menu that is not at index 0 and does not follow a
                // Commentary entry; in parser output, whose top-level list holds only attributes
                // and menus, this means a blank line before each menu but the first.
                if (menuObject is Menu && i - 1 >= 0 && !(retailMenu.MenuObjects[i - 1] is Commentary))
                    builder.AppendLine();

                menuObject.Comments.ForEach(c => builder.AppendLine(FormatMenuObject(c)));
                builder.AppendLine(FormatMenuObject(menuObject));
                
                if (menuObject is Menu menu)
                    menu.MenuObjects.ForEach(o => builder.AppendLine(FormatMenuObject(o)));
            }

            if (retailMenu.FooterComments.Any())
                builder.AppendLine();
            retailMenu.FooterComments.ForEach(fc => builder.AppendLine(FormatMenuObject(fc)));

            return builder.ToString();
        }
        
        public static string GetMenuOnLine(string[] menuLines, int lineIndex)
        {
            string currentMenu = null;
            for (int i = 0; (i <= lineIndex || currentMenu == null) && i < menuLines.Length; i++)
            {
                if (menuLines[i].StartsWith("@"))
                {
                    currentMenu = menuLines[i].Substring(1).TrimEnd('\r', '\n');
                    if (currentMenu.Contains("|"))
                        currentMenu = currentMenu.Substring(0, currentMenu.IndexOf('|'));
                }
            }

            return currentMenu;
        }

        /// <summary>
        /// Formats one object as a single line in the syntax LoadText accepts. Button attributes
        /// are written only when set, in a fixed order, and an unrecognised object type yields an
        /// empty line.
        /// </summary>
        private static string FormatMenuObject(MenuObject menuObject)
        {
            switch (menuObject)
            {
                case Commentary commentary:
                    return commentary.Text;
                
                case MenuAttribute menuAttribute:
                    return $"${menuAttribute.AttributeName}={menuAttribute.AttributeValue}";
                
                case Menu menu:
                    return $"@{menu.Name}|{menu.Description}";
                
                case MenuButton menuButton:
                {
                    // Definition, Parameter and Text pass through FormatText so embedded pipes are
                    // escaped; Price goes through FormatDecimal and Return through FormatBoolean.
                    string formatted = $"{menuButton.Number}|{menuButton.Function}|{FormatText(menuButton.Definition)}";
                    if (menuButton.Parameter != null)
                        formatted += $"|{ButtonAttribute.Parameter}|{FormatText(menuButton.Parameter)}";
                    if (menuButton.Text != null)
                        formatted += $"|{ButtonAttribute.Text}|{FormatText(menuButton.Text)}";
                    if (menuButton.IconId != null)
                        formatted += $"|{ButtonAttribute.IconId}|{menuButton.IconId}";
                    if (menuButton.IconName != null)
                        formatted += $"|{ButtonAttribute.IconName}|{menuButton.IconName}";
                    if (menuButton.Price != null)
                        formatted += $"|{ButtonAttribute.Price}|{FormatDecimal(menuButton.Price.Value)}";
                    if (menuButton.MessageId != null)
                        formatted += $"|{ButtonAttribute.MessageId}|{menuButton.MessageId}";
                    if (menuButton.Return != null)
                        formatted += $"|{ButtonAttribute.Return}|{FormatBoolean(menuButton.Return.Value)}";
                    return formatted;
                }
                
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Uses decimal.TryParse only as a validity check; on success the value comes from
        /// GlobalConstants.ParseDecimal, and on failure it is zero.
        /// </summary>
        private static bool DecimalTryParse(string text, out decimal value)
        {
            if (!decimal.TryParse(text, out value))
            {
                value = decimal.Zero;
                return false;
            }

            value = GlobalConstants.ParseDecimal(text).Value;
            return true;
        }
        
        private static string FormatDecimal(decimal value)
        {
            return GlobalConstants.FormatCurrencyString(value, 2);
        }
        
        private static string FormatBoolean(bool value)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// Escapes pipes for a button field. Text without '|' is returned unchanged; otherwise each
        /// piece is prefixed with the Argument keyword, so 'a|b' becomes 'Argument|a|Argument|b',
        /// which ReadMenuButtonLineSegments reverses.
        /// </summary>
        private static string FormatText(string text)
        {
            List<string> splitted = text.Split('|').ToList();
            if (splitted.Count == 1)
                return text;
            
            return string.Join("|", splitted.Select(s => $"{ARGUMENT_KEYWORD}|{s}"));
        }

        /// <summary>
        /// Splits a raw button line on '|' and merges each run of consecutive 'Argument|value'
        /// pairs into one segment. Example: '1|Item|Argument|a|Argument|b|Text|T' yields the Values
        /// 1, Item, 'a|b', Text and T, and the third segment's EncodedValue is
        /// 'Argument|a|Argument|b'. A trailing 'Argument' with nothing after it still produces an
        /// empty segment.
        /// </summary>
        private static LineSegment[] ReadMenuButtonLineSegments(string lineText)
        {
            List<List<LineSegment>> lineSegments = new List<List<LineSegment>>();
            Queue<string> splitted = new Queue<string>(lineText.Split('|'));
            List<LineSegment> temp = null;
            while (splitted.Count > 0)
            {
                string current = splitted.Dequeue();
                if (current == ARGUMENT_KEYWORD)
                {
                    if (temp == null)
                        temp = new List<LineSegment>();
                    
                    if (splitted.Count > 0)
                    {
                        LineSegment lineSegment = new LineSegment();
                        lineSegment.Value = splitted.Dequeue();
                        lineSegment.EncodedValue = $"{ARGUMENT_KEYWORD}|{lineSegment.Value}";
                        temp.Add(lineSegment);
                    }
                }
                else
                {
                    // A plain field ends any open run of Argument pairs, and that run is flushed
                    // first so field order is kept.
                    if (temp != null)
                    {
                        lineSegments.Add(temp);
                        temp = null;
                    }
                    lineSegments.Add(new List<LineSegment> { new LineSegment { Value = current, EncodedValue = current } });
                }
            }
            if (temp != null)
            {
                lineSegments.Add(temp);
                temp = null;
            }

            return lineSegments.Select(s => new LineSegment { Value = string.Join("|", s.Select(q => q.Value)), EncodedValue = string.Join("|", s.Select(q => q.EncodedValue))}).ToArray();
        }
        
        /// <summary>
        /// Returns the 1-based column where field index starts in the raw line by adding each
        /// earlier encoded field's length plus one for its separator. Example: for fields '12',
        /// 'Item', 'ABC' and index 2, the result is 1 + 3 + 5 = 9.
        /// </summary>
        private static int GetColumn(string[] fields, int index)
        {
            int column = 1;
            for (int i = 0; i < index; i++)
            {
                column += fields[i].Length + "|".Length;
            }

            return column;
        }

        private class FileLine
        {
            public int Number { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Value is a decoded button field; EncodedValue is the field's text as written on the
        /// line, which column positions are based on.
        /// </summary>
        private class LineSegment
        {
            public string Value { get; set; }
            public string EncodedValue { get; set; }
        }
    }
    
    /// <summary>
    /// Parse error carrying the 1-based line and, for button fields, the column where the problem
    /// starts.
    /// </summary>
    public class RetailMenuParsingException : Exception
    {
        public int? Line { get; }
        public int? Column { get; }

        public RetailMenuParsingException(string message, int? line = null, int? column = null) : base(message)
        {
            this.Line = line;
            this.Column = column;
        }

        public override string ToString()
        {
            string prefix = string.Empty;
            if (this.Line.HasValue)
            {
                prefix = $"Line {this.Line.Value}";
            }

            if (this.Column.HasValue)
            {
                string columnName = prefix == string.Empty ? "Column" : ", column";
                prefix += $"{columnName} {this.Column}";
            }
            
            if (prefix != string.Empty)
                prefix += ": ";
            prefix += Message;
            
            return prefix;
        }
    }
}
