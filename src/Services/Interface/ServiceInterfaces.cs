/*
 * Contracts for the app's web service clients, one for each inquiry or form. Each interface is
 * generic in its main result type T, while side calls name fixed types such as CustomerData,
 * TABSBalance or EmailResult. RFSService and TABSInquiryService set T to RFSHeader and
 * TABSTransactions, and each of their methods makes one post to a service path. View models obtain
 * these clients through DependencyService, as ProformaView does for IInvoiceNumber.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelriVan.Models;
using VelriVan.Models.Proforma;

namespace VelriVan.Services.Interface
{
    /// <summary>
    /// T serves as both the search result and the override reply, and the booth list comes back as
    /// a sequence of T.
    /// </summary>
    public interface IBrokerPreEntryCheck<T>
    {
        Task<T> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
        Task<IEnumerable<T>> LoadBoothItemsAsync();
        Task<T> SendOverrideItemsAsync(BoomGateParam boomGateParam);
    }

    public interface IContainerInquiry<T>
    {
        Task<IEnumerable<T>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
    }

    public interface IContainerOLRS<T>
    {
        Task<IEnumerable<T>> GetSearchItemsAsync(BillingParameters billingParameters);
    }

    public interface IDemurrageValidity<T>
    {
        Task<IEnumerable<T>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
        Task<IEnumerable<T>> UpdateItemsAsync(DemurrageValidity demurrageValidity);
    }

    public interface IEmptyQuota<T>
    {
        Task<IEnumerable<T>> GetItemsAsync();
    }

    /// <summary>
    /// Besides the search, this returns the invoice detail and one typed proforma for each kind;
    /// ProformaView chooses the Arrastre, Storage or Reefer call by transType.
    /// </summary>
    public interface IInvoiceNumber<T>
    {
        Task<IEnumerable<T>> GetSearchItemsAsync(BillingParameters billingParameters);
        Task<InvoiceHeader> GetDetailsItemsAsync(BillingParameters billingParameters);
        Task<Arrastre> GetArrastreItemsAsync(BillingParameters billingParameters);
        Task<Storage> GetStorageItemsAsync(BillingParameters billingParameters);
        Task<Reefer> GetReeferItemsAsync(BillingParameters billingParameters);
    }

    public interface IMiscellaneous<T>
    {
        Task<T> GetSearchItemsAsync(UserInformation userInformation);
        Task<EmailResult> SendMailItemsAsync(EmailSender emailSender);
        Task<EmailResult> SendPasswordItemsAsync(EmailSender emailSender);
    }

    /// <summary>
    /// UpdateItemsAsync answers a save with a ContainerRecord rather than with T.
    /// </summary>
    public interface IRFSService<T>
    {
        Task<T> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
        Task<IEnumerable<CustomerData>> LoadCustomerItemsAsync(ContainerRecordParams containerRecordParams);
        Task<IEnumerable<ServiceData>> LoadServiceItemsAsync(ContainerRecordParams containerRecordParams);
        Task<ContainerRecord> UpdateItemsAsync(RFSHeader rfsHeader);
    }

    public interface ITABSInquiry<T>
    {
        Task<IEnumerable<T>> GetSearchTransactionsAsync(TABSParameters tabsParameters);
        Task<IEnumerable<TABSBalance>> GetSearchCurrentBalancesAsync(TABSParameters tabsParameters);
        Task<IEnumerable<T>> GetSearchPenaltiesAsync(TABSParameters tabsParameters);
        Task<IEnumerable<T>> GetSearchRebatesAsync(TABSParameters tabsParameters);
    }

    public interface ITruckStatus<T>
    {
        Task<IEnumerable<T>> GetSearchItemsAsync(ContainerRecordParams containerRecordParams);
    }

    public interface IVesselInquiry<T>
    {
        Task<IEnumerable<T>> GetSearchItemsAsync(QueryDateRange queryDateRange);
    }
}
