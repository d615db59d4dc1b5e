/*
 * Undefined is the zero value, so unset fields default to it.
 */
namespace GalmeRo.IDP.Core.SerializationTypes.Table;

public enum IdpTableDataTypes
{
    Undefined,
    String,
    Number,
    Date,
    Currency
}
