/*
 * Gateway connection contract: connect at a BaudRate, start channels, send by ID, and request
 * serial number, hardware, software and status.
 */
using System;

// ReSharper disable once CheckNamespace

namespace MS.SENT.Gateway.Models
{
	public interface IPort
	{
		event EventHandler TransmittingFailed;
		/// <summary>
		/// This is a settable delegate property, not an event, so assigning it replaces any earlier
		/// handler.
		/// </summary>
		EventHandler<DataEventArgs> DataReceived { get; set; }

		bool IsConnected { get; }
		string PortName { get; }

		void Connect(BaudRate baudRate);
		void Disconnect();

		void StartChannel(int id);
		void Send(byte id, byte[] data);

		void ReadSN();
		void ReadHW();
		void ReadSW();

		void ReadStatus();
	}
}
