/*
 * Ways a payment can be made; None is the zero value.
 */
namespace QuaraRex.Model
{
    using System.Data.SqlClient;

    public enum PaymentMethodEnum
    {
        None = 0,
        Cash = 1,
        Cheque = 2,
        Card = 3
    }
}
