namespace Alvono.Base.Base.Enums;

public enum OrderSource
{
   /// <summary>
   /// Lantetec and Alvono share the value 1, so stored or compared values cannot tell them apart,
   /// and ToString on 1 may return either name.
   /// </summary>
   Lantetec = 1, Butlaroo = 2, Cocosoft = 3, WebCompany = 4,
   Alvono = Lantetec // an order made on the till itself
}
