/*
 * Abstract base for cash drawer devices. It holds the drawer's last known status, its id and an
 * optional link to a receipt printer, and exposes them as overridable read-only properties.
 * Subclasses implement OpenDrawer and must update cashDrawerStatus themselves.
 */
namespace Lantetec.Domain.Utils
{
    public abstract class CashDrawerBase : PosDevice
    {
        public enum CashDrawerStatus
        {
            Unknown,
            Open,
            Closed
        };

        protected CashDrawerStatus cashDrawerStatus;

        protected int drawerId;
        protected bool usePrinter;
        protected PosPrinterBase printerObject;

        public abstract void OpenDrawer();

        public CashDrawerBase() : base()
        {
            // A new drawer starts as Unknown with id 1, no printer and counted cash, so
            // DrawerOpened reads false until a subclass sets the status.
            cashDrawerStatus = CashDrawerStatus.Unknown;
            drawerId = 1;
            usePrinter = false;
            NoCashcountDrawer = false;
        }

        public virtual bool DrawerOpened
        {
            get
            {
                if (cashDrawerStatus == CashDrawerStatus.Open)
                { return true; }
                return false;
            }
        }

        public virtual CashDrawerStatus GetDrawerStatus
        {
            get { return cashDrawerStatus; }
        }

        public virtual int DrawerId
        {
            get { return drawerId; }
        }

        public virtual bool UsePrinter
        {
            get { return usePrinter; }
        }

        public virtual PosPrinterBase PrinterObject
        {
            get { return printerObject; }
            // Any assignment turns usePrinter on, including assigning null.
            set { printerObject = value; usePrinter = true; }
        }

        public virtual bool NoCashcountDrawer { get; protected set; }
    }
}
