/*
 * ECR id length choice, parsed by ToReadEftPosResult from field 20.
 */
namespace GreekEcrs.CitizenIII.Models
{
    public enum DigitsEcrId
    {
        One0Digits = 0,
        Eleven0Digits =1
    }
}
