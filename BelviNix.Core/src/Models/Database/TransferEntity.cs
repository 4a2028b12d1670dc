namespace BelviNix.Core.Models.Database
{
    /// <summary>
    /// A record exchanged with the backend; its Codtr tells the record's state.
    /// </summary>
    public interface ITransferEntity<TId>
    {
        string Codtr { get; set; }

        TId GetId();
    }

    public abstract class TransferEntity : ITransferEntity<long>
    {
        [SQLite.MaxLength(1)]
        public string Codtr { get; set; }

        public abstract long GetId();
    }
}
