/*
 * Exposes each named command of a view model as a read-only property, so that property lookups
 * made through TypeDescriptor see each key of Commands as an ICommand property. The attribute
 * installs a provider whose descriptor, given an instance, builds one property descriptor per
 * dictionary entry. Reading such a property fetches the command from the dictionary by name at
 * that moment. AddCommand and RemoveCommand only edit the dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace MS.SENT.Gateway.MVVM
{
    [TypeDescriptionProvider(typeof(CommandModelTypeProvider))]
    public partial class CommandModelBase : ModelBase
    {
        readonly Dictionary<String, ICommand> commands = new Dictionary<String, ICommand>();
        public Dictionary<String, ICommand> Commands
        {
            get { return this.commands; }
        }

        public void AddCommand(String name, Action<Object> action, Predicate<Object> canExecuteMethod = null)
        {
            // Assigning through the indexer replaces any command already stored under the same
            // name instead of throwing, so adding "Save" twice leaves only the second. Without a
            // predicate, the command can always execute.
            this.Commands[name] = ((canExecuteMethod == null) ? (ICommand)new DelegateCommand(action) : new DelegateCommand(action, canExecuteMethod));
        }

        public void RemoveCommand(String name)
        {
            // A name that is not present is ignored, because Dictionary.Remove then just returns
            // false.
            this.Commands.Remove(name);
        }

        class CommandModelTypeProvider : TypeDescriptionProvider
        {
            // TypeDescriptor creates the provider named in the attribute through this constructor.
            public CommandModelTypeProvider() : this(TypeDescriptor.GetProvider(typeof(Object))) { }

            public CommandModelTypeProvider(TypeDescriptionProvider parent) : base(parent) { }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, Object instance)
            {
                // The instance may be null or of another type; the descriptor then gets null and
                // falls back to the type's own properties.
                return new CommandModelTypeDescriptor(base.GetTypeDescriptor(objectType, instance), instance as CommandModelBase);
            }
        }

        class CommandModelTypeDescriptor : CustomTypeDescriptor
        {
            CommandModelBase model;

            public CommandModelTypeDescriptor(ICustomTypeDescriptor parent, CommandModelBase model) : base(parent)
            {
                this.model = model;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                // A type-level lookup has no instance, and so no commands: the type's own properties.
                if (this.model == null) return base.GetProperties();
                // With an instance, the collection holds only the commands, not the model's
                // ordinary properties. It is a snapshot, so commands added later appear only on
                // the next lookup.
                PropertyDescriptor[] propertyDescriptors = new PropertyDescriptor[this.model.Commands.Count];

                int i = 0;
                foreach (var item in this.model.Commands)
                {
                    propertyDescriptors[i++] = new CommandPropertyDescriptor(item);
                }

                return (new PropertyDescriptorCollection(propertyDescriptors));
            }
        }

        partial class CommandPropertyDescriptor : PropertyDescriptor
        {
            ICommand command;

            public override Type ComponentType
            {
                get { throw new NotImplementedException(); }
            }

            public override Boolean IsReadOnly
            {
                get { return (true); }
            }

            public override Type PropertyType
            {
                get { return (typeof(ICommand)); }
            }

            public override Boolean CanResetValue(Object component)
            {
                return (false);
            }

            public override Object GetValue(Object component)
            {
                CommandModelBase model = component as CommandModelBase;
                if (model == null) throw new ArgumentException();

                // The lookup happens on every read, so a command removed after the descriptors
                // were built makes this throw KeyNotFoundException.
                return (model.Commands[this.Name]);
            }

            public override void ResetValue(Object component)
            {
                throw (new NotImplementedException());
            }

            public override void SetValue(Object component, Object value)
            {
                throw (new NotImplementedException());
            }

            public override Boolean ShouldSerializeValue(Object component)
            {
                return (false);
            }
        }
    }
}
