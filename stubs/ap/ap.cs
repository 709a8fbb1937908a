/*
 * STAND-IN for the library's hidden-string class, compiled into the library. The real class hands
 * back the library's own strings from their numbers; by the owner's rule none is decoded here, so
 * la gives the number's decimal digits instead. Texts built from it (the manufacturer, pressure
 * units, ToString, the reading digest's formats, the radon unit marker) therefore hold digits.
 */
using System.Globalization;

namespace SOLNOTEC
{
	internal static class ap
	{
		/// <summary>
		/// Returns the hidden string's number, as decimal digits.
		/// </summary>
		/// <param name="number">Number of the hidden string.</param>
		/// <returns>The number's digits.</returns>
		internal static string la(int number)
		{
			return number.ToString(CultureInfo.InvariantCulture);
		}
	}
}
