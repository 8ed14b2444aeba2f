/*
 * Answers the app's HTTP calls from one shared Records instance: Map binds each path under the
 * same root either to a GET that lists booths or quotas, or through Post to a handler that takes a
 * typed JSON body. Post reads the body with case-insensitive property names and answers 400 when
 * it deserializes to null. It runs the handler inside one lock, so the posted handlers read and
 * change the records one at a time. Lookups match text with Same, which trims and ignores case,
 * and many also require the same Location number. Replies go out as JSON, with amounts written to
 * two decimals; the three proforma calls share one header and total, and each kind adds its own
 * charge lines.
 */
using System.Globalization;
using System.Text.Json;

namespace MobilePortServices
{
    /// <summary>
    /// The calls of both hosts, read off the app's callers: each reply is computed from the
    /// request and the records.
    /// </summary>
    public class Services
    {
        public static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true };

        const string Root = "/MobilePortServices/Services/";
        readonly Records records;
        readonly object gate = new();

        public Services(Records records)
        {
            this.records = records;
        }

        public class Params
        {
            public string CN { get; set; }
            public string HIS { get; set; }
            public string POINTER { get; set; }
            public int Location { get; set; }
        }

        public class LogIn
        {
            public string UserName { get; set; }
            public string Password { get; set; }
        }

        public class EmailSender
        {
            public string Sender { get; set; }
            public string BodyMessage { get; set; }
        }

        public class BoomGateParam
        {
            public string BoothName { get; set; }
            public string ContainerNumber { get; set; }
            public string IPAddress { get; set; }
            public string Remarks { get; set; }
            public string UserName { get; set; }
        }

        public class DemurrageValidity
        {
            public string containerNumber { get; set; }
            public int Location { get; set; }
            public string mobileUser { get; set; }
            public string plateNumber { get; set; }
            public string sleirDate { get; set; }
        }

        public class BillingParameters
        {
            public string RegistryNumber { get; set; }
            public string BillOfLading { get; set; }
            public string VoyageYear { get; set; }
            public int Location { get; set; }
            public bool WithVAT { get; set; }
            public string ValidityDate { get; set; }
        }

        public class QueryDateRange
        {
            public string dateFrom { get; set; }
            public string dateTo { get; set; }
            public int Location { get; set; }
        }

        public class RFSHeader
        {
            public string registryNumber { get; set; }
            public string containerNumber { get; set; }
            public string customerCode { get; set; }
            public string remarks { get; set; }
            public List<RFSDetails> rfsDetails { get; set; }
        }

        public class RFSDetails
        {
            public string serviceCode { get; set; }
            public string quantityVolume { get; set; }
        }

        public class TABSParameters
        {
            public string TIN { get; set; }
            public string dateFrom { get; set; }
            public string dateTo { get; set; }
            public int Location { get; set; }
        }

        public void Map(WebApplication app)
        {
            Post<LogIn>(app, "MiscellaneousService.svc/ValidateLogIn", ValidateLogIn);
            Post<EmailSender>(app, "MiscellaneousService.svc/SendMail", SendMail);
            Post<EmailSender>(app, "MiscellaneousService.svc/SendPassword", SendPassword);
            Post<Params>(app, "ContainerInquiryService.svc/GetContainerRecords", GetContainerRecords);
            Post<Params>(app, "BrokerPreEntryCheckService.svc/GetBrokerPreEntryCheck", GetBrokerPreEntryCheck);
            app.MapGet(Root + "BrokerPreEntryCheckService.svc/GetBoomGates", () => Reply(records.Booths.Select(b => Record(b.Name, b.IPAddress))));
            Post<BoomGateParam>(app, "BrokerPreEntryCheckService.svc/OverrideBoomGate", OverrideBoomGate);
            app.MapGet(Root + "EmptyQuotaService.svc/GetEmptyQuotas", () => Reply(records.Quotas.Select(q => new
            {
                q.Description,
                q.ThresholdLock,
                Variance = (q.Limit - q.Used).ToString(CultureInfo.InvariantCulture),
                VarianceDouble = (q.DoubleLimit - q.DoubleUsed).ToString(CultureInfo.InvariantCulture)
            })));
            Post<Params>(app, "DemurrageValidityService.svc/GetSLEIR", p => Reply(Demurrage(p.CN, p.Location)));
            Post<DemurrageValidity>(app, "DemurrageValidityService.svc/UpdateSLEIR", UpdateSLEIR);
            Post<BillingParameters>(app, "OLRSService.svc/GetOLRS", GetOLRS);
            Post<BillingParameters>(app, "InvoiceNumberService.svc/GetInvoiceNumber", GetInvoiceNumber);
            Post<BillingParameters>(app, "InvoiceNumberService.svc/GetInvoiceDetails", GetInvoiceDetails);
            Post<BillingParameters>(app, "InvoiceNumberService.svc/CreateArrastreProforma", p => Proforma(p, Arrastre));
            Post<BillingParameters>(app, "InvoiceNumberService.svc/CreateStorageProforma", p => Proforma(p, Storage));
            Post<BillingParameters>(app, "InvoiceNumberService.svc/CreateReeferProforma", p => Proforma(p, Reefer));
            Post<Params>(app, "TruckStatusService.svc/GetTruckStatus", GetTruckStatus);
            Post<QueryDateRange>(app, "VesselInquiryService.svc/GetVesselSchedules", GetVesselSchedules);
            Post<Params>(app, "RFSService.svc/GetContainerDetails", GetContainerDetails);
            Post<Params>(app, "RFSService.svc/GetCustomers", p => Reply(records.Customers
                .Where(c => c.CustomerName.Contains((p.CN ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                .Select(c => new { c.CustomerCode, c.CustomerName, address = c.Address })));
            Post<Params>(app, "RFSService.svc/GetServices", p => Reply(records.Services.Where(s => s.Location == p.Location)
                .Select(s => new { s.ServiceCode, serviceDescription = s.ServiceDescription.ToUpperInvariant(), tariffRates = Money(s.TariffRate) })));
            Post<RFSHeader>(app, "RFSService.svc/SaveRFS", SaveRFS);
            Post<TABSParameters>(app, "TABSInquiryService.svc/GetTransactions", p => Bookings(p, "Transaction"));
            Post<TABSParameters>(app, "TABSInquiryService.svc/GetPenalties", p => Bookings(p, "Penalty"));
            Post<TABSParameters>(app, "TABSInquiryService.svc/GetRebates", p => Bookings(p, "Rebate"));
            Post<TABSParameters>(app, "TABSInquiryService.svc/GetCurrentBalances", p => Reply(Taxpayer(p.TIN)?.Receipts
                .Select(r => new { r.InvoiceNumber, ORAmount = Money(r.ORAmount), ORBalance = Money(r.ORBalance) }) ?? Enumerable.Empty<object>()));
        }

        void Post<T>(WebApplication app, string path, Func<T, IResult> handle)
        {
            app.MapPost(Root + path, async (HttpRequest request) =>
            {
                var body = await JsonSerializer.DeserializeAsync<T>(request.Body, Json);
                if (body == null)
                    return Results.BadRequest();
                lock (gate)
                    return handle(body);
            });
        }

        static IResult Reply(object value) => Results.Json(value, Json);

        static object Record(string column, string data) => new { ColumnValue = column, DataValue = data };

        static IEnumerable<object> Rows(IEnumerable<Row> rows) => rows.Select(r => Record(r.Label, r.Value));

        static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        static bool Same(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        Container FindContainer(string number, int location) => records.Containers.FirstOrDefault(c => Same(c.Number, number) && c.Location == location);

        IResult ValidateLogIn(LogIn login)
        {
            var user = records.Users.FirstOrDefault(u => Same(u.UserName, login.UserName) && u.Password == login.Password);
            if (user == null)
                return Reply(new { UserName = "" });
            return Reply(new { user.UserName, user.Fullname, user.Company, user.Email, user.IsSLEIR, user.IsPRIRETIA, user.WithBoomGate, user.SecurityCode });
        }

        IResult SendMail(EmailSender mail)
        {
            if (string.IsNullOrWhiteSpace(mail.Sender))
                return Reply(new { EmailStatus = "Please provide your e-mail address." });
            if (string.IsNullOrWhiteSpace(mail.BodyMessage))
                return Reply(new { EmailStatus = "Please provide your message." });
            records.Outbox.Add(new Mail("customer.care", "Message from " + mail.Sender.Trim(), mail.BodyMessage));
            return Reply(new { EmailStatus = "Your message has been sent, thank you!" });
        }

        IResult SendPassword(EmailSender mail)
        {
            var user = records.Users.FirstOrDefault(u => Same(u.Email, mail.Sender) && !string.IsNullOrWhiteSpace(mail.Sender));
            if (user == null)
                return Reply(new { EmailStatus = "E-mail address " + (mail.Sender ?? "").Trim() + " is not registered." });
            records.Outbox.Add(new Mail(user.Email, "Your password", "Your password is " + user.Password));
            return Reply(new { EmailStatus = "Your password has been sent to " + user.Email + "." });
        }

        IResult GetContainerRecords(Params p)
        {
            var container = FindContainer(p.CN, p.Location);
            if (container == null || container.History.Count == 0)
                return Reply(Array.Empty<object>());
            int last = container.History.Count - 1;
            int index = p.POINTER == "L" ? last : Math.Clamp(int.TryParse(p.HIS, out var his) ? his : last, 0, last);
            var rows = new List<object> { Record("Container Number", container.Number + " - " + index) };
            rows.AddRange(Rows(container.History[index]));
            return Reply(rows);
        }

        IResult GetBrokerPreEntryCheck(Params p)
        {
            var container = FindContainer(p.CN, p.Location);
            if (container == null)
                return Reply(Record(p.CN, "No record found for Container Number " + p.CN + "."));
            return Reply(Record(container.Number, string.Join("%", container.Checks)));
        }

        IResult OverrideBoomGate(BoomGateParam p)
        {
            var booth = records.Booths.FirstOrDefault(b => Same(b.Name, p.BoothName));
            if (booth == null)
                return Reply(Record("Override refused", "Unknown booth " + p.BoothName + "."));
            var container = records.Containers.FirstOrDefault(c => Same(c.Number, p.ContainerNumber));
            if (container == null)
                return Reply(Record("Override refused", "Unknown container " + p.ContainerNumber + "."));
            records.Overrides.Add(new Override(booth.Name, booth.IPAddress, container.Number, p.Remarks, p.UserName, DateTime.Now));
            return Reply(Record("Override sent", "Boom gate of " + booth.Name + " opened for " + container.Number + " by " + p.UserName + "."));
        }

        IEnumerable<object> Demurrage(string number, int location)
        {
            var container = FindContainer(number, location);
            if (container == null || container.ValidityDate == null)
                return Array.Empty<object>();
            var rows = new List<object>
            {
                Record("Container Number", container.Number),
                Record("Plate Number", container.PlateNumber),
                Record("Current Validity Date", container.ValidityDate)
            };
            rows.AddRange(Rows(container.Demurrage));
            return rows;
        }

        IResult UpdateSLEIR(DemurrageValidity update)
        {
            var container = FindContainer(update.containerNumber, update.Location);
            if (container != null && container.ValidityDate != null
                && DateTime.TryParseExact(update.sleirDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                container.PlateNumber = (update.plateNumber ?? "").Trim().ToUpperInvariant();
                container.ValidityDate = date.ToString("yyyy-MM-dd");
            }
            return Reply(Demurrage(update.containerNumber, update.Location));
        }

        Registry FindRegistry(BillingParameters p) => records.Registries.FirstOrDefault(r =>
            Same(r.RegistryNumber, p.RegistryNumber) && Same(r.BillOfLading, p.BillOfLading) && Same(r.VoyageYear, p.VoyageYear) && r.Location == p.Location);

        static string LocationName(int location) => location == 2 ? "Batangas" : "Manila";

        IResult GetOLRS(BillingParameters p)
        {
            var registry = FindRegistry(p);
            return Reply(registry == null ? Enumerable.Empty<object>() : registry.Containers.Select(c => new
            {
                c.ContainerNo,
                Location = LocationName(registry.Location),
                c.RedExamination,
                c.XRayHold,
                c.DutyStop,
                c.SpecialStop
            }));
        }

        IResult GetInvoiceNumber(BillingParameters p)
        {
            return Reply(records.Invoices.Where(i => Same(i.RegistryNumber, p.RegistryNumber) && Same(i.BillOfLading, p.BillOfLading)
                    && Same(i.VoyageYear, p.VoyageYear) && i.Location == p.Location)
                .Select(i => new { i.InvoiceNumber, i.CreateDate, invoiceStatus = i.Status }));
        }

        IResult GetInvoiceDetails(BillingParameters p)
        {
            var invoice = records.Invoices.FirstOrDefault(i => Same(i.InvoiceNumber, p.RegistryNumber) && i.Location == p.Location);
            if (invoice == null)
                return Reply(Array.Empty<object>());
            var lines = invoice.Lines.Select(l => new { line = l, amount = l.Quantity * l.TariffRate * l.Days }).ToList();
            return Reply(new[]
            {
                new
                {
                    invoice.BrokerName,
                    invoice.CustomerName,
                    invAmount = Money(lines.Sum(l => l.amount)),
                    invoiceDetails = lines.Select(l => new
                    {
                        l.line.ServiceDesc,
                        quantityVol = l.line.Quantity.ToString(CultureInfo.InvariantCulture),
                        l.line.UnitCode,
                        tariffRate = Money(l.line.TariffRate),
                        numberDays = l.line.Days.ToString(CultureInfo.InvariantCulture),
                        totAmount = Money(l.amount)
                    })
                }
            });
        }

        /// <summary>
        /// The proformas share their header and totals; each kind adds its own charge lines, whose
        /// amounts make the gross.
        /// </summary>
        IResult Proforma(BillingParameters p, Func<Registry, Tariff, DateTime, (string name, List<Dictionary<string, object>> lines)> charges)
        {
            var registry = FindRegistry(p);
            if (registry == null)
                return Reply(new { ErrMessage = "No record found for Bill of Lading " + p.BillOfLading + "." });
            var tariff = records.Tariffs.First(t => t.Location == registry.Location);
            var validity = DateTime.TryParseExact(p.ValidityDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.Today;
            var (name, lines) = charges(registry, tariff, validity);
            decimal gross = lines.Sum(l => (decimal)l["amount"]);
            decimal vat = p.WithVAT ? Math.Round(gross * tariff.VatRate, 2) : 0;
            foreach (var line in lines)
                line.Remove("amount");
            bool held = registry.Containers.Any(c => c.RedExamination == "Y" || c.XRayHold == "Y" || c.DutyStop == "Y" || c.SpecialStop == "Y");
            var reply = new Dictionary<string, object>
            {
                ["registryNumber"] = registry.RegistryNumber,
                ["blNumber"] = registry.BillOfLading,
                ["voyageYear"] = registry.VoyageYear,
                ["cargoType"] = registry.CargoType,
                ["storageBegin"] = registry.Containers.Min(c => c.StorageBegin).ToString("yyyy-MM-dd"),
                ["effectiveDate"] = validity.ToString("yyyy-MM-dd"),
                ["withVAT"] = p.WithVAT ? "1" : "0",
                ["BOCStatus"] = held ? "WITH HOLD" : "CLEARED",
                ["grossAmount"] = Money(gross),
                ["vatAmount"] = Money(vat),
                ["ewtAmount"] = Money(0),
                ["invAmount"] = Money(gross + vat),
                ["containerLists"] = registry.Containers.Select(c => new { containerNumber = c.ContainerNo, commodityType = c.Commodity, isoCode = c.IsoCode, containerSize = c.Size }),
                [name] = lines
            };
            return Reply(reply);
        }

        static Dictionary<string, object> Line(string description, decimal quantity, decimal rate, decimal amount) => new()
        {
            ["serviceDescription"] = description,
            ["quantityVol"] = quantity.ToString(CultureInfo.InvariantCulture),
            ["tariffRate"] = Money(rate),
            ["totAmount"] = Money(amount),
            ["amount"] = amount
        };

        static (string, List<Dictionary<string, object>>) Arrastre(Registry registry, Tariff tariff, DateTime validity)
        {
            return ("arrastreCharges", registry.Containers.GroupBy(c => c.Size).OrderBy(g => g.Key).Select(g =>
            {
                var line = Line("ARRASTRE " + g.Key + " FOOTER", g.Count(), tariff.Arrastre[g.Key], g.Count() * tariff.Arrastre[g.Key]);
                line["unitCode"] = g.Key;
                return line;
            }).ToList());
        }

        static (string, List<Dictionary<string, object>>) Storage(Registry registry, Tariff tariff, DateTime validity)
        {
            return ("storageCharges", registry.Containers.Select(c =>
            {
                int days = Math.Max(0, (validity.Date - c.StorageBegin.Date).Days);
                var line = Line("STORAGE " + c.Size + " FOOTER", 1, tariff.StorageDaily[c.Size], days * tariff.StorageDaily[c.Size]);
                line["containerNumber"] = c.ContainerNo;
                line["numberOfDays"] = days.ToString(CultureInfo.InvariantCulture);
                return line;
            }).ToList());
        }

        static (string, List<Dictionary<string, object>>) Reefer(Registry registry, Tariff tariff, DateTime validity)
        {
            return ("reeferCharges", registry.Containers.Where(c => c.PlugIn != null).Select(c =>
            {
                var end = c.PlugOut ?? validity.Date;
                int hours = Math.Max(0, (int)Math.Ceiling((end - c.PlugIn.Value).TotalHours));
                var line = Line("REEFER ELECTRICITY", 1, tariff.ReeferHourly, hours * tariff.ReeferHourly);
                line["containerNumber"] = c.ContainerNo;
                line["unitCode"] = c.Size;
                line["reeferPlugIn"] = c.PlugIn.Value.ToString("yyyy-MM-dd HH:mm");
                line["reeferPlugOut"] = c.PlugOut?.ToString("yyyy-MM-dd HH:mm") ?? "";
                line["totalHours"] = hours.ToString(CultureInfo.InvariantCulture);
                return line;
            }).ToList());
        }

        IResult GetTruckStatus(Params p)
        {
            var truck = records.Trucks.FirstOrDefault(t => Same(t.PlateNumber, p.CN) && t.Location == p.Location);
            return Reply(truck == null ? Enumerable.Empty<object>() : Rows(truck.Transaction));
        }

        static DateTime Day(string text) => DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);

        IResult GetVesselSchedules(QueryDateRange range)
        {
            var from = Day(range.dateFrom);
            var to = Day(range.dateTo).AddDays(1);
            return Reply(records.Vessels.Where(v => v.Location == range.Location && v.Arrival < to && v.Departure >= from)
                .OrderBy(v => v.Arrival)
                .Select(v => new
                {
                    v.VesselName,
                    v.VesselOperator,
                    v.RegistryNumber,
                    v.VesselStatus,
                    vesselDetails = new[] { Record("Arrival", v.Arrival.ToString("yyyy-MM-dd HH:mm")), Record("Departure", v.Departure.ToString("yyyy-MM-dd HH:mm")) }
                        .Concat(Rows(v.Details))
                }));
        }

        IResult GetContainerDetails(Params p)
        {
            var container = FindContainer(p.CN, p.Location);
            if (container == null)
                return Reply(new { });
            return Reply(new { registryNumber = container.RegistryNumber, containerNumber = container.Number, container.Size });
        }

        IResult SaveRFS(RFSHeader header)
        {
            if (string.IsNullOrWhiteSpace(header.registryNumber) || string.IsNullOrWhiteSpace(header.customerCode))
                return Reply(Record("RFS", "Request not saved: container and customer are required."));
            if (!records.Customers.Any(c => Same(c.CustomerCode, header.customerCode)))
                return Reply(Record("RFS", "Request not saved: unknown customer " + header.customerCode + "."));
            if (header.rfsDetails == null || header.rfsDetails.Count == 0)
                return Reply(Record("RFS", "Request not saved: no service requested."));
            int number = records.Requests.Count + 1;
            records.Requests.Add(new Request(number, header.registryNumber, header.containerNumber, header.customerCode, header.remarks,
                header.rfsDetails.Select(d => d.serviceCode + " x " + d.quantityVolume).ToList()));
            return Reply(Record("RFS", "RFS with number " + number.ToString("D6") + " has been saved."));
        }

        Taxpayer Taxpayer(string tin) => records.Taxpayers.FirstOrDefault(t => Same(t.TIN, tin));

        IResult Bookings(TABSParameters p, string kind)
        {
            var from = Day(p.dateFrom);
            var to = Day(p.dateTo).AddDays(1);
            return Reply(Taxpayer(p.TIN)?.Bookings.Where(b => b.Kind == kind && b.BookedDate >= from && b.BookedDate < to)
                .OrderBy(b => b.BookedDate)
                .Select(b => new { b.BookReferenceNo, BookedDate = b.BookedDate.ToString("yyyy-MM-dd HH:mm"), b.ContainerNo, b.InGateDateTime, b.TransactionType })
                ?? Enumerable.Empty<object>());
        }
    }
}
