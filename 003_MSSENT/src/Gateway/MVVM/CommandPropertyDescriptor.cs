using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace MS.SENT.Gateway.MVVM
{
    public partial class CommandModelBase
    {
        partial class CommandPropertyDescriptor
        {
            /// <summary>
            /// A property named after the command's key, holding the command.
            /// </summary>
            public CommandPropertyDescriptor(KeyValuePair<String, ICommand> command) : base(command.Key, null)
            {
                this.command = command.Value;
            }
        }
    }
}
