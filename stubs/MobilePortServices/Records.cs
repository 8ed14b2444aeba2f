/*
 * Holds the data the service handlers answer from: twelve settable lists (users, containers,
 * booths, quotas, trucks, vessels, registries with their cargo, invoices with their lines,
 * tariffs, customers, services, and taxpayers with bookings and receipts), plus three get-only
 * lists, Outbox, Overrides and Requests, that the handlers add mails, boom-gate overrides and
 * service requests to. Labelled details such as container history, demurrage, truck transactions
 * and vessel details are kept as lists of Row label/value pairs.
 */
namespace MobilePortServices
{
    /// <summary>The records in data.json, with what the calls change kept beside them.</summary>
    public class Records
    {
        public List<User> Users { get; set; } = new();
        public List<Container> Containers { get; set; } = new();
        public List<Booth> Booths { get; set; } = new();
        public List<Quota> Quotas { get; set; } = new();
        public List<Truck> Trucks { get; set; } = new();
        public List<Vessel> Vessels { get; set; } = new();
        public List<Registry> Registries { get; set; } = new();
        public List<Invoice> Invoices { get; set; } = new();
        public List<Tariff> Tariffs { get; set; } = new();
        public List<Customer> Customers { get; set; } = new();
        public List<Service> Services { get; set; } = new();
        public List<Taxpayer> Taxpayers { get; set; } = new();

        public List<Mail> Outbox { get; } = new();
        public List<Override> Overrides { get; } = new();
        public List<Request> Requests { get; } = new();
    }

    public class Row
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }

    public class User
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Fullname { get; set; }
        public string Company { get; set; }
        public string Email { get; set; }
        public int IsSLEIR { get; set; }
        public bool IsPRIRETIA { get; set; }
        public bool WithBoomGate { get; set; }
        public string SecurityCode { get; set; }
    }

    public class Container
    {
        public string Number { get; set; }
        public int Location { get; set; }
        public string RegistryNumber { get; set; }
        public string Size { get; set; }
        public List<string> Checks { get; set; } = new();
        public string PlateNumber { get; set; }
        public string ValidityDate { get; set; }
        public List<Row> Demurrage { get; set; } = new();
        /// <summary>History entries, oldest first.</summary>
        public List<List<Row>> History { get; set; } = new();
    }

    public class Booth
    {
        public string Name { get; set; }
        public string IPAddress { get; set; }
    }

    public class Quota
    {
        public string Description { get; set; }
        public string ThresholdLock { get; set; }
        public int Limit { get; set; }
        public int Used { get; set; }
        public int DoubleLimit { get; set; }
        public int DoubleUsed { get; set; }
    }

    public class Truck
    {
        public string PlateNumber { get; set; }
        public int Location { get; set; }
        public List<Row> Transaction { get; set; } = new();
    }

    public class Vessel
    {
        public string VesselName { get; set; }
        public string VesselOperator { get; set; }
        public string RegistryNumber { get; set; }
        public string VesselStatus { get; set; }
        public int Location { get; set; }
        public DateTime Arrival { get; set; }
        public DateTime Departure { get; set; }
        public List<Row> Details { get; set; } = new();
    }

    public class Registry
    {
        public string RegistryNumber { get; set; }
        public string BillOfLading { get; set; }
        public string VoyageYear { get; set; }
        public int Location { get; set; }
        public string CargoType { get; set; }
        public List<Cargo> Containers { get; set; } = new();
    }

    public class Cargo
    {
        public string ContainerNo { get; set; }
        public string Size { get; set; }
        public string IsoCode { get; set; }
        public string Commodity { get; set; }
        public DateTime StorageBegin { get; set; }
        public DateTime? PlugIn { get; set; }
        public DateTime? PlugOut { get; set; }
        public string RedExamination { get; set; } = "N";
        public string XRayHold { get; set; } = "N";
        public string DutyStop { get; set; } = "N";
        public string SpecialStop { get; set; } = "N";
    }

    public class Invoice
    {
        public string InvoiceNumber { get; set; }
        public string RegistryNumber { get; set; }
        public string BillOfLading { get; set; }
        public string VoyageYear { get; set; }
        public int Location { get; set; }
        public string CreateDate { get; set; }
        public string Status { get; set; }
        public string BrokerName { get; set; }
        public string CustomerName { get; set; }
        public List<InvoiceLine> Lines { get; set; } = new();
    }

    public class InvoiceLine
    {
        public string ServiceDesc { get; set; }
        public decimal Quantity { get; set; }
        public string UnitCode { get; set; }
        public decimal TariffRate { get; set; }
        public int Days { get; set; } = 1;
    }

    public class Tariff
    {
        public int Location { get; set; }
        public Dictionary<string, decimal> Arrastre { get; set; } = new();
        public Dictionary<string, decimal> StorageDaily { get; set; } = new();
        public decimal ReeferHourly { get; set; }
        public decimal VatRate { get; set; }
    }

    public class Customer
    {
        public string CustomerCode { get; set; }
        public string CustomerName { get; set; }
        public string Address { get; set; }
    }

    public class Service
    {
        public int Location { get; set; }
        public string ServiceCode { get; set; }
        public string ServiceDescription { get; set; }
        public decimal TariffRate { get; set; }
    }

    public class Taxpayer
    {
        public string TIN { get; set; }
        public List<Booking> Bookings { get; set; } = new();
        public List<Receipt> Receipts { get; set; } = new();
    }

    public class Booking
    {
        /// <summary>Transaction, Penalty or Rebate.</summary>
        public string Kind { get; set; }
        public string BookReferenceNo { get; set; }
        public DateTime BookedDate { get; set; }
        public string ContainerNo { get; set; }
        public string InGateDateTime { get; set; }
        public string TransactionType { get; set; }
    }

    public class Receipt
    {
        public string InvoiceNumber { get; set; }
        public decimal ORAmount { get; set; }
        public decimal ORBalance { get; set; }
    }

    public record Mail(string To, string Subject, string Body);

    public record Override(string BoothName, string IPAddress, string ContainerNumber, string Remarks, string UserName, DateTime At);

    public record Request(int Number, string RegistryNumber, string ContainerNumber, string CustomerCode, string Remarks, List<string> Services);
}
