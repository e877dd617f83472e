namespace Bellalin.Common.Models.Commands
{
    using System;
    using Bellalin.Common.Models.Resources;

    /// <summary>
    /// A menu option that buys a store product. The store reports the outcome through
    /// OnPurchaseSucceeded or OnPurchaseFailed; only a success calls OnPurchaseSucceedHandler.
    /// </summary>
    public class PurchaseCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<CommandState> getCommandState;

        public PurchaseCommand(StringId id, Action execute, string productId, Func<CommandState> getCommandState)
        {
            this.Id = id;
            this.execute = execute;
            this.ProductId = productId;
            this.getCommandState = getCommandState;
        }

        public StringId Id { get; private set; }

        public object[] GetStringArg
        {
            get { return null; }
        }

        public string ProductId { get; private set; }

        public Action OnPurchaseSucceedHandler { get; set; }

        public CommandState GetCommandState()
        {
            return this.getCommandState();
        }

        public void Execute()
        {
            this.execute();
        }

        public void OnPurchaseSucceeded()
        {
            if (this.OnPurchaseSucceedHandler != null)
            {
                this.OnPurchaseSucceedHandler();
            }
        }

        /// <summary>
        /// A failed purchase leaves everything as it was.
        /// </summary>
        public void OnPurchaseFailed()
        {
        }
    }
}
