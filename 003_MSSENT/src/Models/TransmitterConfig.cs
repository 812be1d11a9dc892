using System;
using System.Collections.Generic;
using MS.SENT.Gateway.Models;
using static MS.SENT.Gateway.Views.TransmitFrame;
using SentApi;

namespace MS.SENT.Models
{
	[Serializable]
	public class TransmitterConfig : SentApi.ConfigurationBase
	{
		/// <summary>
		/// This field only indicates the format of the data in the config file.
		/// If its not equals Enviroment.Current.Format, GetTransformedFrameList converts the frames.
		/// </summary>
		public Format DataFormat { get; set; }
		public  List<FrameTemplate> Frames { get; set; }

		/// <summary>
		/// Converts the frames in place and returns the same list; values that do not parse are
		/// kept unchanged.
		/// </summary>
		public List<FrameTemplate> GetTransformedFrameList()
		{
			if (DataFormat == Enviroment.Current.Format)
				return Frames;

			foreach (var frame in Frames)
			{
				// Decimal "12" becomes hex "C"; in the other branch hex "1F" becomes decimal "31".
				if(Enviroment.Current.Format == SentApi.Format.Hex)
                    frame.TransformValues(input => int.TryParse(input, out int value) ? value.ToString("X") : input);
				else
					frame.TransformValues(input => int.TryParse(input, System.Globalization.NumberStyles.HexNumber, null, out int value) ? value.ToString() : input);
			}
			// The frames now hold the current format, so a second call converts nothing.
			DataFormat = Enviroment.Current.Format;
			return Frames;
		}


	}
}
