namespace Resto.Front.Api.ExciseStampControlPlugin.Enums
{
    /// <summary>
    /// The stage at which stamps are checked: adding items to an order, or printing the cheque.
    /// </summary>
    internal enum TypeBefore
    {
        AddOrderItem,
        DoCheque
    }
}
