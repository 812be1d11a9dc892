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

            InitCommands();
        }

        protected void InitCommands()
        {
            // All three commands call Add, which has an empty body, so none of them changes state.
            Commands.Add("Add", new DelegateCommand((e) => Add()));
            Commands.Add("Remove", new DelegateCommand((e) => Add()));
            Commands.Add("Copy", new DelegateCommand((e) => Add()));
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
