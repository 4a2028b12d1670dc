/*
 * Contract for starting a transaction asynchronously; the result can be committed, rolled back or
 * disposed.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.EntityModel.Transactional {
    public interface ITransactionable {
        Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken = default);
    }
}
