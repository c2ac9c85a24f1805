/*
 * Abstract line display base that tracks display size, cursor position, a marquee flag and an
 * in-memory copy of each row. The base methods only update this bookkeeping, and subclasses
 * override them to drive hardware. DisplayLines stays null until Rows is set, and DisplayLine and
 * ClearText then skip the buffer.
 */
using System;

namespace Lantetec.Domain.Utils
{
    public abstract class LineDisplayBase : PosDevice
    {
        protected int rows;
        protected int columns;
        protected int rowPosition;
        protected int colPosition;
        protected bool marqueeRunning;

        protected string[] DisplayLines;

        public LineDisplayBase()
        {
            DeviceLogger("LineDisplayBase constructor");
            rows = 0;
            columns = 0;
            marqueeRunning = false;
            rowPosition = 0;
            colPosition = 0;
        }
        public int Rows
        {
            get { return rows; }
            set
            {
                // Accepts 1 to 99 and replaces the buffer with new null entries, discarding stored
                // text.
                if (value < 1 || value > 99) throw new Exception("Line display rows value incorrect");
                DisplayLines = new string[value];
                rows = value;
            }
        }
        public int Columns
        {
            get { return columns; }
        }

        public virtual DeviceError MarqueeClaim()
        {
            marqueeRunning = true;
            return DeviceError.Success;
        }

        public virtual DeviceError MarqueeRelease()
        {
            // The display is cleared only when a marquee was claimed, so a second release does not
            // clear again.
            if (marqueeRunning)
            {
                marqueeRunning = false;
                ClearText();
            }
            return DeviceError.Success;
        }

        public virtual bool MarqueeRunning
        {
            get { return marqueeRunning; }
        }

        public virtual int CursorColumn
        {
            get { return colPosition; }
        }

        public virtual int CursorRow
        {
            get { return rowPosition; }
        }

        public virtual void ClearText()
        {
            rowPosition = 0;
            colPosition = 0;
            // Before Rows is set there is no buffer, so only the cursor is reset.
            if (DisplayLines == null) { return; }

            for (int counter = 0; counter < rows; counter++)
            {
                DisplayLines[counter] = "";
            }

        }


        public virtual void DisplayText(string data)
        {
            colPosition += data.Length;
        }
        public virtual void DisplayTextAt(string data, int row, int column)
        {
            colPosition = column + data.Length;
            rowPosition = row;
        }
        public virtual void DisplayLine(string data, int row)
        {
            // Rows are zero-based: with rows set to 2, row 2 throws.
            if (row > rows - 1) throw new Exception("Invalid row for line display");
            if (DisplayLines == null) { return; }
            DisplayLines[row] = data;
            rowPosition = row;
            // The cursor ends on the last character, so a 20-character line leaves column 19.
            colPosition = data.Length - 1;
        }
    }

}
