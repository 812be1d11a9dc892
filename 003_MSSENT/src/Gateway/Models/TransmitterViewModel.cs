/*
 * Gives a view a fixed array of channels and registers Add, Remove and Copy as named commands in
 * the Commands table inherited from CommandModelBase.
 */
using MS.SENT.Gateway.MVVM;
using SentApi;
using System.Windows;
using System.Windows.Controls;

namespace MS.SENT.Gateway.Models
{
    public class TransmitterViewModel : CommandModelBase
    {
        public Channel[] Channels { get; private set; }
  
        public TransmitterViewModel(Channel[] channels)
        {
            Channels = channels;

            // Runs after Channels is assigned.
            InitCommands();
        }

        protected void InitCommands()
        {
            // Each command calls its own method; their bodies are empty, so none of them changes state.
            Commands.Add("Add", new DelegateCommand((e) => Add()));
            // The command parameter is cast with "as", so any parameter that is not an IMessage
            // reaches Remove as null.
            Commands.Add("Remove", new DelegateCommand((e) => Remove(e as IMessage)));
            Commands.Add("Copy", new DelegateCommand((e) => Copy()));
        }

        void Add()
        {

        }
        void Remove(IMessage msg)
        {

        }
        void Copy()
        {

        }
    }
}
