/*
 * Message classes that carry the object that raised a change. FormClosedMessage adds the changed
 * entity. In the base class T only names the entity type and holds no value of it.
 */
namespace Fenvanex.Framework.Net.UI.Core.Messages
{
    /// <summary>
    /// Notifie qu'une entité du domaine a changé.
    /// </summary>
    public class EntityChangedMessage<T>
    {
        public object? Sender {  get; set; }
      
        /// <summary>
        /// The parameterless constructor chains to the sender overload, so Sender starts as null.
        /// </summary>
        public EntityChangedMessage(): this(null) { }
        public EntityChangedMessage(object? sender)
        {
            Sender = sender;
        }
    }
    public class FormClosedMessage<T> : EntityChangedMessage<T>
    {
        public T? ChangedEntity { get; set; }
        public FormClosedMessage() : base() { }

        public FormClosedMessage(object? sender) : base(sender) { }
        public FormClosedMessage(object? sender,  T entity) : base(sender) { ChangedEntity = entity; }
    }

}
