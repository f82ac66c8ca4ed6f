/*
 * Contract for fetching one company by SIRET or searching companies by term, with a perPage count
 * defaulting to 10, both cancellable.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Fenvanex.Framework.Net.Core.Model;

namespace Fenvanex.Framework.Net.Core.Services.PAPIs;

public interface IPAPICompanyService
{
    Task<PAPICompanyResult> GetBySiretAsync(string siret, CancellationToken cancellationToken = default);
    Task<List<PAPICompanyResult>> SearchAsync(string term, int perPage = 10, CancellationToken cancellationToken = default);
}
