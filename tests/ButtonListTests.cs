/*
 * Checks that a list interlock built over a button-list device keeps at most one of its options
 * selected and reports it through Current. It also checks that only the first number options can
 * be selected: any other name clears the selection.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.Tests
{
	public class ButtonListTests
	{
		/// <summary>
		/// Minimal owner whose settings set coverType to "cover"; the interlock takes it as its
		/// first constructor argument.
		/// </summary>
		private class Owner : ICPLLCOwner
		{
			public CPLLCSDKExtensionSettings settings { get; } = new CPLLCSDKExtensionSettings { coverType = "cover" };
		}

		/// <summary>
		/// Builds an interlock over a device named Fan with the given options, under the name
		/// "modes", with number passed last.
		/// </summary>
		private static CPLLCSDKDeviceListInterlock List(int number, params string[] options) =>
			new CPLLCSDKDeviceListInterlock(new Owner(), new SOLNOTECListButtonsDevice { Name = "Fan", options = options.ToList() }, "modes", number);

		[Fact]
		public void SetModeSelectsOneOption()
		{
			CPLLCSDKDeviceListInterlock list = List(10, "Low", "Medium", "High");
			// Nothing is selected before the first setMode, so Current starts as the empty string.
			Assert.Equal("", list.Current);

			list.setMode("Medium");
			Assert.Equal("Medium", list.Current);
			list.setMode("High");
			Assert.Equal("High", list.Current);
		}

		[Fact]
		public void UnknownModeSelectsNoneAndOnlyNumberOptionsBecomeButtons()
		{
			CPLLCSDKDeviceListInterlock list = List(2, "Low", "Medium", "High");
			list.setMode("Low");
			// A name that is not in the options clears the earlier selection instead of keeping
			// Low.
			list.setMode("Turbo");
			Assert.Equal("", list.Current);

			// High is the third option and number is 2, so it cannot be selected and Current stays
			// empty, while Medium, the second, can.
			list.setMode("High");
			Assert.Equal("", list.Current);
			list.setMode("Medium");
			Assert.Equal("Medium", list.Current);
		}
	}
}
