/*
 * Holds the chosen interface type, port and baud rate for a gateway connection, and connects or
 * disconnects the chosen IPort. Changing SelectedInterface raises change notifications so bound
 * views read AvailableConnections and AvailableBaudRate again. Reading AvailableConnections
 * enumerates serial ports or Kvaser CAN interfaces again and selects the first one found. Connect
 * opens the selected port at the stored rate and subscribes to its transmit-failure event, so a
 * failed send disconnects. Disconnect reverses this and clears ChannelsReady and Connecting, while
 * SetReady ends the Connecting phase.
 */
using TorvoTo.InterfaceDrivers.Kvaser;
using MS.SENT.Gateway.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.IO.Ports;

namespace MS.SENT.Gateway.Models
{
	public class Connector : ModelBase
	{
		private InterfaceType _Interface;
		private bool _Available;

		private BaudRate _BaudRate;
		private IPort _SelectedConnection;
		private bool _ChannelsReady;
		private bool _Locked;

		public EventHandler<DataModel> DataReceived;
		public EventHandler<IPort> Connected;
		public EventHandler Disconnected;

		public InterfaceType SelectedInterface
		{
			get { return _Interface; }
			// This setter only notifies: the lists are rebuilt when a view reads them again, so
			// the previous selection stays until then.
			set
			{
				_Interface = value;
				InvokePropertyChanged(nameof(AvailableConnections));
				InvokePropertyChanged(nameof(AvailableBaudRate));
				InvokePropertyChanged(nameof(BaudRate));
				InvokePropertyChanged(nameof(IsCan));
			}
		}

		public ObservableCollection<IPort> AvailableConnections
		{
			// Each read builds a new collection. As a side effect it sets SelectedConnection to
			// the first entry, replacing any earlier choice; when nothing is found,
			// SelectedConnection is left as it was.
			get
			{
				var conns = new ObservableCollection<IPort>();

				switch (_Interface)
				{
					case InterfaceType.RS232:
						foreach (var p in SerialPort.GetPortNames())
						{
							var port = new RS232(p);
							conns.Add(port);
						}

						break;
					case InterfaceType.CAN:
						var factory = new KvaserInterfaceFactory();
						foreach (var iface in KvaserCanInterface.Factory.GetInterfaces())
						{
							var can = new CAN(iface as KvaserCanInterface);
							conns.Add(can);
						}
						break;
				}
				if (conns.Count > 0)
				{
					Available = true;
					SelectedConnection = conns[0];
				}
				else
					Available = false;

				return conns;
			}
		}

		public ObservableCollection<KeyValuePair<string, BaudRate>> AvailableBaudRate
		{
			get
			{
				var res = new ObservableCollection<KeyValuePair<string, BaudRate>>();
				// Each BaudRate value's DisplayAttribute ResourceType says which interface it
				// belongs to, and its Name is the text shown. CAN rates below 125000 are left out.
				foreach (BaudRate rate in Enum.GetValues(typeof(BaudRate)))
				{
					var attr = rate.GetAttributeOfType<DisplayAttribute>();
					switch (_Interface)
					{
						case InterfaceType.RS232:
							if (attr.ResourceType == typeof(RS232))
								res.Add(new KeyValuePair<string, BaudRate>(attr.Name, rate));
							break;
						case InterfaceType.CAN:
							if (attr.ResourceType == typeof(CAN) && (int)rate >= 125000)
								res.Add(new KeyValuePair<string, BaudRate>(attr.Name, rate));
							break;
                    }
                }

				return res;
			}
		}

		public BaudRate? BaudRate
		{
			get { return _BaudRate; }
			set
			{
				// Null picks a default per interface: 500000 for CAN, 115200 for anything else.
				// The backing field is not nullable, so the getter never returns null.
				_BaudRate = value ?? (SelectedInterface == InterfaceType.CAN ? (BaudRate) 500000 : (BaudRate) 115200);
				InvokePropertyChanged(nameof(BaudRate));
				InvokePropertyChanged(nameof(Available));
			}
		}

		public bool Available
		{
			// This is computed from the current selection rather than the stored field, so it
			// becomes true as soon as a connection is selected.
			get { return BaudRate != null && SelectedConnection != null; }
			private set
			{
				_Available = value;
				InvokePropertyChanged(nameof(Available));
			}
		}

		public IPort SelectedConnection
		{
			get { return _SelectedConnection; }
			set
			{
				_SelectedConnection = value;
				InvokePropertyChanged(nameof(IsConnected));
				InvokePropertyChanged(nameof(Available));
			}
		}

		public bool IsCan => SelectedInterface == InterfaceType.CAN;
		
		public bool IsConnected
			=> SelectedConnection == null ? false : SelectedConnection.IsConnected;

		public bool ChannelsReady
		{
			get { return _ChannelsReady; }
			set { OnPropertyChanged(ref _ChannelsReady, value); }
		}

		public bool Connecting
		{
			get { return _Locked; }
			set { OnPropertyChanged(ref _Locked, value); }
		}

		public Connector()
		{

		}

		public void Connect()
		{
			// This sets the backing field directly, so no Connecting change is announced here;
			// SetReady or Disconnect clears it later.
			_Locked = true;
			// This needs a selected connection; a null SelectedConnection throws here.
			SelectedConnection.Connect(_BaudRate);
			SelectedConnection.TransmittingFailed += SendFailed;

			Connected?.Invoke(this, SelectedConnection);
			InvokePropertyChanged(nameof(IsConnected));
		}

		private void SendFailed(object sender, EventArgs e)
		{
			Disconnect();
		}

		public void Disconnect()
		{
			// This undoes the subscription made in Connect. Like Connect, it needs
			// SelectedConnection to be non-null.
			SelectedConnection.TransmittingFailed -= SendFailed;
			SelectedConnection.Disconnect();
			Disconnected?.Invoke(this, EventArgs.Empty);
			InvokePropertyChanged(nameof(IsConnected));

			ChannelsReady = false;
			Connecting = false;
		}

		public void SetReady()
		{
			// ChannelsReady is set only while the port reports connected; Connecting is cleared in
			// either case.
			if (IsConnected)
				ChannelsReady = true;

			Connecting = false;
		}
	}
}
