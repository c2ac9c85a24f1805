/*
 * Declares a class with no state, only an empty public constructor.
 */
using Alvono.Forms.Services;
using System.Diagnostics.CodeAnalysis;

namespace Lantetec.Domain.Services.SaleServices
{
    public class PromotionsSetting
    {
        public PromotionsSetting()
        {
        }
    }
}
