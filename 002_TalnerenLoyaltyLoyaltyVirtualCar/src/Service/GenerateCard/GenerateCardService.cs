/*
 * Makes 13-digit card numbers: the prefix 23, ten random digits, then an EAN-13 style check digit.
 * Random values come from a shared cryptographic generator through rejection sampling.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Service.GenerateCard
{
    public class GenerateCardService : IGenerateCardService
    {
        private static readonly RandomNumberGenerator Rng = RandomNumberGenerator.Create();

        public string Generate()
        {
            return GenerateNumber();
        }
        
        private static string GenerateNumber()
        {
            // The result lies in [100000, int.MaxValue - 2], never more than ten digits, so d10
            // yields exactly ten.
            var randomNumber = NextInt(100000, int.MaxValue - 1);
            var number = new StringBuilder(13);
            number.Append("23");
            number.Append(randomNumber.ToString("d10"));
            number.Append(GetCheckSum(number));

            return number.ToString();
        }

        private static int NextInt(int minValue, int maxValue)
        {
            var range = (uint) (maxValue - minValue);
            // Largest multiple of range within uint; values at or above it are redrawn to avoid
            // modulo bias. With range 2147383646 the limit is 4294767292.
            var limit = uint.MaxValue - uint.MaxValue % range;
            var bytes = new byte[4];
            uint value;
            do
            {
                Rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);

            return (int) (minValue + value % range);
        }

        private static int GetCheckSum(StringBuilder data)
        {
            var v = 0;
            // Weights 1 and 3 alternate from the first digit; e.g. 230000100000 sums 2+9+1=12,
            // giving check digit 8.
            for (var i = 0; i < 12; i++)
            {
                var cur = data[i] - '0';
                if ((i + 1)%2 == 0)
                    v += cur*3;
                else
                    v += cur;
            }

            return (10 - (v%10))%10;
        }
    }
}
