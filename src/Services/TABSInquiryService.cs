/*
 * Sends each TABS inquiry to its own TABSInquiryService.svc path with the same TABSParameters
 * body, through ServiceRequest.PostAsync and an empty list of the expected row type. Of the four
 * calls, only current balances returns TABSBalance rows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.Services.Interface;

namespace VelriVan.Services
{
    /// <summary>
    /// Client for TABS inquiries by TIN: transactions, penalties and rebates share one shape.
    /// </summary>
    public class TABSInquiryService : ITABSInquiry<TABSTransactions>
    {
        /// <summary>
        /// The TIN and date range in tabsParameters are passed on as given; nothing here checks for
        /// empty values.
        /// </summary>
        public async Task<IEnumerable<TABSTransactions>> GetSearchTransactionsAsync(TABSParameters tabsParameters)
        {
            return await ServiceRequest.PostAsync("TABSInquiryService.svc/GetTransactions", tabsParameters, new List<TABSTransactions>());
        }

        public async Task<IEnumerable<TABSBalance>> GetSearchCurrentBalancesAsync(TABSParameters tabsParameters)
        {
            return await ServiceRequest.PostAsync("TABSInquiryService.svc/GetCurrentBalances", tabsParameters, new List<TABSBalance>());
        }

        public async Task<IEnumerable<TABSTransactions>> GetSearchPenaltiesAsync(TABSParameters tabsParameters)
        {
            return await ServiceRequest.PostAsync("TABSInquiryService.svc/GetPenalties", tabsParameters, new List<TABSTransactions>());
        }

        public async Task<IEnumerable<TABSTransactions>> GetSearchRebatesAsync(TABSParameters tabsParameters)
        {
            return await ServiceRequest.PostAsync("TABSInquiryService.svc/GetRebates", tabsParameters, new List<TABSTransactions>());
        }
    }
}
