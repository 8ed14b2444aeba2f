using System.Collections.Generic;

using VelriVan.Services.Interface;
using VelriVan.Models;
using VelriVan.Models.Proforma;

namespace VelriVan.Services.Interface
{
    /// <summary>
    /// Each interface takes its result type as T, but several members return fixed model types that
    /// do not depend on T. Implementations must supply those fixed types whatever T they are built
    /// with.
    /// </summary>
    public interface IBrokerPreEntryCheck<T>
    {
        /// <summary>
        /// Unlike the other container searches, this one yields a single T rather than a list.
        /// </summary>
        System.Threading.Tasks.Task<T> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
        System.Threading.Tasks.Task<IEnumerable<T>> LoadBoothItemsAsync();
        System.Threading.Tasks.Task<T> SendOverrideItemsAsync(BoomGateParam boomGateParam);
    }

    public interface IContainerInquiry<T>
    {
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
    }

    public interface IContainerOLRS<T>
    {
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchItemsAsync(BillingParameters billingParameters);
    }

    public interface IDemurrageValidity<T>
    {
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
        /// <summary>
        /// The update returns a collection of T rather than the single record it was passed.
        /// </summary>
        System.Threading.Tasks.Task<IEnumerable<T>> UpdateItemsAsync(DemurrageValidity demurrageValidity);
    }

    public interface IEmptyQuota<T>
    {
        System.Threading.Tasks.Task<IEnumerable<T>> GetItemsAsync();
    }

    public interface IInvoiceNumber<T>
    {
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchItemsAsync(BillingParameters billingParameters);
        /// <summary>
        /// Only the search uses T. The detail lookups return fixed invoice and charge types that
        /// share the same parameters.
        /// </summary>
        System.Threading.Tasks.Task<InvoiceHeader> GetDetailsItemsAsync(BillingParameters billingParameters);
        System.Threading.Tasks.Task<Arrastre> GetArrastreItemsAsync(BillingParameters billingParameters);
        System.Threading.Tasks.Task<Storage> GetStorageItemsAsync(BillingParameters billingParameters);
        System.Threading.Tasks.Task<Reefer> GetReeferItemsAsync(BillingParameters billingParameters);
    }

    public interface IMiscellaneous<T>
    {
        System.Threading.Tasks.Task<T> GetSearchItemsAsync(UserInformation userInformation);
        System.Threading.Tasks.Task<EmailResult> SendMailItemsAsync(EmailSender emailSender);
        System.Threading.Tasks.Task<EmailResult> SendPasswordItemsAsync(EmailSender emailSender);
    }

    public interface IRFSService<T>
    {
        System.Threading.Tasks.Task<T> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
        System.Threading.Tasks.Task<IEnumerable<CustomerData>> LoadCustomerItemsAsync(ContainerRecordParams containerRecordParams);
        System.Threading.Tasks.Task<IEnumerable<ServiceData>> LoadServiceItemsAsync(ContainerRecordParams containerRecordParams);
        /// <summary>
        /// The update returns a ContainerRecord rather than T.
        /// </summary>
        System.Threading.Tasks.Task<ContainerRecord> UpdateItemsAsync(RFSHeader rfsHeader);
    }

    public interface ITABSInquiry<T>
    {
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchTransactionsAsync(TABSParameters tabsParameters);
        /// <summary>
        /// Balances come back as TABSBalance. Transactions, penalties and rebates share T, so one T
        /// must be able to represent all three.
        /// </summary>
        System.Threading.Tasks.Task<IEnumerable<TABSBalance>> GetSearchCurrentBalancesAsync(TABSParameters tabsParameters);
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchPenaltiesAsync(TABSParameters tabsParameters);
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchRebatesAsync(TABSParameters tabsParameters);
    }

    public interface ITruckStatus<T>
    {
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
    }

    public interface IVesselInquiry<T>
    {
        /// <summary>
        /// This is the only search that is keyed by a date range rather than by container or
        /// billing parameters.
        /// </summary>
        System.Threading.Tasks.Task<IEnumerable<T>> GetSearchItemsAsync(QueryDateRange queryDateRange);
    }
}
