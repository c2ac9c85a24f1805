using System;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;

namespace Lantetec.Domain.ViewModels
{
    /// <summary>Picks the table (floor object) a sale is put on hold on, or restored from.</summary>
    public class TableSelectorDialogViewModel : InputDialogViewModel<long>
    {
        public TableSelectorDialogViewModel(ILocalizer localizer) : base(localizer) { }

        public bool ForRestore { get; set; }
        public bool AllowMerge { get; set; }
        public Guid CurrentSaleGuid { get; set; }
        public long FloorId { get; set; }
    }
}
