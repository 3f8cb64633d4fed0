/*
 * Declares the Gateway choice and the ResponseMessageType severities that ResponseMessage carries.
 */
namespace Tally.Engage.Models
{
    public enum Gateway { CCAvenue }

    public enum ResponseMessageType { Success, Information, Warning, Error, Exception }
}
