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

		public List<FrameTemplate> GetTransformedFrameList()
		{
			if (DataFormat == Enviroment.Current.Format)
				return Frames;

			foreach (var frame in Frames)
			{
				if(Enviroment.Current.Format == SentApi.Format.Hex)
                    frame.TransformValues(input => int.Parse(input).ToString("X"));
				else
					frame.TransformValues(input => int.Parse(input, System.Globalization.NumberStyles.HexNumber).ToString());
			}
			return Frames;
		}


	}
}
