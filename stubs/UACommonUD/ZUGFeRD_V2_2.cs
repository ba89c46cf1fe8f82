// Replacement for the product's ZUGFeRD 2.2 XML classes: only the members the SDK uses, mapped to the real
// element names and namespaces.
using System.Xml.Serialization;

namespace Dralalio.UACommonUD.ZUGFeRD_V2_2
{
    internal static class XmlNs
    {
        public const string Rsm = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";
        public const string Ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";
        public const string Udt = "urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100";
        public const string Qdt = "urn:un:unece:uncefact:data:standard:QualifiedDataType:100";
    }

    [XmlRoot("CrossIndustryInvoice", Namespace = XmlNs.Rsm)]
    [XmlType(Namespace = XmlNs.Rsm)]
    public class CrossIndustryInvoiceType
    {
        public ExchangedDocumentContextType ExchangedDocumentContext { get; set; }
        public ExchangedDocumentType ExchangedDocument { get; set; }
        public SupplyChainTradeTransactionType SupplyChainTradeTransaction { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class ExchangedDocumentContextType
    {
        public DocumentContextParameterType GuidelineSpecifiedDocumentContextParameter { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class DocumentContextParameterType
    {
        public IDType ID { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class ExchangedDocumentType
    {
        public IDType ID { get; set; }
        public DocumentCodeType TypeCode { get; set; }
        public DateTimeType IssueDateTime { get; set; }
    }

    public class DateTimeType
    {
        [XmlElement("DateTimeString", Namespace = XmlNs.Udt)]
        public DateTimeTypeDateTimeString Item { get; set; }
    }

    public class DateTimeTypeDateTimeString
    {
        [XmlAttribute]
        public string format { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class SupplyChainTradeTransactionType
    {
        [XmlElement("IncludedSupplyChainTradeLineItem")]
        public SupplyChainTradeLineItemType[] IncludedSupplyChainTradeLineItem { get; set; }

        public HeaderTradeAgreementType ApplicableHeaderTradeAgreement { get; set; }
        public HeaderTradeSettlementType ApplicableHeaderTradeSettlement { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class SupplyChainTradeLineItemType
    {
        public TradeProductType SpecifiedTradeProduct { get; set; }
        public LineTradeSettlementType SpecifiedLineTradeSettlement { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeProductType
    {
        public TextType Name { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class LineTradeSettlementType
    {
        [XmlElement("ApplicableTradeTax")]
        public TradeTaxType[] ApplicableTradeTax { get; set; }

        public TradeSettlementLineMonetarySummationType SpecifiedTradeSettlementLineMonetarySummation { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeSettlementLineMonetarySummationType
    {
        public AmountType LineTotalAmount { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class HeaderTradeAgreementType
    {
        public TradePartyType SellerTradeParty { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradePartyType
    {
        public TextType Name { get; set; }

        [XmlElement("SpecifiedTaxRegistration")]
        public TaxRegistrationType[] SpecifiedTaxRegistration { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TaxRegistrationType
    {
        public IDType ID { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class HeaderTradeSettlementType
    {
        public CurrencyCodeType InvoiceCurrencyCode { get; set; }

        [XmlElement("SpecifiedTradeSettlementPaymentMeans")]
        public TradeSettlementPaymentMeansType[] SpecifiedTradeSettlementPaymentMeans { get; set; }

        [XmlElement("ApplicableTradeTax")]
        public TradeTaxType[] ApplicableTradeTax { get; set; }

        [XmlElement("SpecifiedTradeAllowanceCharge")]
        public TradeAllowanceChargeType[] SpecifiedTradeAllowanceCharge { get; set; }

        [XmlElement("SpecifiedLogisticsServiceCharge")]
        public LogisticsServiceChargeType[] SpecifiedLogisticsServiceCharge { get; set; }

        public TradeSettlementHeaderMonetarySummationType SpecifiedTradeSettlementHeaderMonetarySummation { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeSettlementPaymentMeansType
    {
        public CreditorFinancialAccountType PayeePartyCreditorFinancialAccount { get; set; }
        public CreditorFinancialInstitutionType PayeeSpecifiedCreditorFinancialInstitution { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class CreditorFinancialAccountType
    {
        public IDType IBANID { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class CreditorFinancialInstitutionType
    {
        public IDType BICID { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeTaxType
    {
        public AmountType CalculatedAmount { get; set; }
        public TaxTypeCodeType TypeCode { get; set; }
        public AmountType BasisAmount { get; set; }
        public AmountType AllowanceChargeBasisAmount { get; set; }
        public TaxCategoryCodeType CategoryCode { get; set; }
        public PercentType RateApplicablePercent { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeAllowanceChargeType
    {
        public IndicatorType ChargeIndicator { get; set; }
        public AmountType BasisAmount { get; set; }
        public AmountType ActualAmount { get; set; }
        public TextType Reason { get; set; }
        public TradeTaxType CategoryTradeTax { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class LogisticsServiceChargeType
    {
        public TextType Description { get; set; }
        public AmountType AppliedAmount { get; set; }

        [XmlElement("AppliedTradeTax")]
        public TradeTaxType[] AppliedTradeTax { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeSettlementHeaderMonetarySummationType
    {
        public AmountType LineTotalAmount { get; set; }
        public AmountType ChargeTotalAmount { get; set; }
        public AmountType AllowanceTotalAmount { get; set; }

        [XmlElement("TaxBasisTotalAmount")]
        public AmountType[] TaxBasisTotalAmount { get; set; }

        [XmlElement("TaxTotalAmount")]
        public AmountType[] TaxTotalAmount { get; set; }

        [XmlElement("GrandTotalAmount")]
        public AmountType[] GrandTotalAmount { get; set; }
    }

    /// <summary>
    /// Only the boolean udt:Indicator element is mapped here, unlike the UN/CEFACT IndicatorType,
    /// which also allows an IndicatorString form; that form is not read into Item, so Item keeps
    /// its default false.
    /// </summary>
    public class IndicatorType
    {
        [XmlElement("Indicator", Namespace = XmlNs.Udt)]
        public bool Item { get; set; }
    }

    public class IDType
    {
        [XmlAttribute]
        public string schemeID { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    public class TextType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class PercentType
    {
        [XmlText]
        public decimal Value { get; set; }
    }

    /// <summary>
    /// Only the amount's text is mapped here: a currencyID attribute, which the UN/CEFACT
    /// AmountType allows, is skipped when XmlSerializer reads an amount and is never written, so
    /// amounts round-tripped through these classes lose their currency.
    /// </summary>
    public class AmountType
    {
        [XmlText]
        public decimal Value { get; set; }
    }

    public class CurrencyCodeType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class DocumentCodeType
    {
        [XmlText]
        public DocumentCodeContentType Value { get; set; }
    }

    public class TaxTypeCodeType
    {
        [XmlText]
        public TaxTypeCodeContentType Value { get; set; }
    }

    public class TaxCategoryCodeType
    {
        [XmlText]
        public TaxCategoryCodeContentType Value { get; set; }
    }

    [XmlType(Namespace = XmlNs.Qdt)]
    public enum DocumentCodeContentType
    {
        [XmlEnum("71")] RequestForPayment,
        [XmlEnum("80")] DebitNoteRelatedToGoodsOrServices,
        [XmlEnum("81")] CreditNoteRelatedToGoodsOrServices,
        [XmlEnum("82")] MeteredServicesInvoice,
        [XmlEnum("83")] CreditNoteRelatedToFinancialAdjustments,
        [XmlEnum("84")] DebitNoteRelatedToFinancialAdjustments,
        [XmlEnum("102")] TaxNotification,
        [XmlEnum("130")] InvoicingDataSheet,
        [XmlEnum("202")] DirectPaymentValuation,
        [XmlEnum("203")] ProvisionalPaymentValuation,
        [XmlEnum("204")] PaymentValuation,
        [XmlEnum("211")] InterimApplicationForPayment,
        [XmlEnum("218")] FinalPaymentRequestBasedOnCompletionOfWork,
        [XmlEnum("219")] PaymentRequestForCompletedUnits,
        [XmlEnum("261")] SelfBilledCrediteNote,
        [XmlEnum("262")] ConsolidatedCreditNoteGoodsAndServices,
        [XmlEnum("295")] PriceVariationInvoice,
        [XmlEnum("296")] CreditNoteForPriceVariation,
        [XmlEnum("308")] DelcredereCreditNote,
        [XmlEnum("325")] ProformaInvoice,
        [XmlEnum("326")] PartialInvoice,
        [XmlEnum("331")] CommercialInvoiceWithPackingList,
        [XmlEnum("380")] CommercialInvoice,
        [XmlEnum("381")] CreditNote,
        [XmlEnum("382")] CommissionNote,
        [XmlEnum("383")] DebitNote,
        [XmlEnum("384")] InvoiceCorrection,
        [XmlEnum("385")] ConsolidatedInvoice,
        [XmlEnum("386")] PrepaymentInvoice,
        [XmlEnum("387")] HireInvoice,
        [XmlEnum("388")] TaxInvoice,
        [XmlEnum("389")] SelfBilledInvoice,
        [XmlEnum("390")] DelcredereInvoice,
        [XmlEnum("393")] FactoredInvoice,
        [XmlEnum("394")] LeaseInvoice,
        [XmlEnum("395")] ConsignmentInvoice,
        [XmlEnum("396")] FactoredCreditNote,
        [XmlEnum("420")] OcrPaymentCreditNote,
        [XmlEnum("456")] DebitAdvice,
        [XmlEnum("457")] ReversalOfDebit,
        [XmlEnum("458")] ReversalOfCredit,
        [XmlEnum("527")] SelfBilledDebitNote,
        [XmlEnum("532")] ForwardersCreditNote,
        [XmlEnum("553")] ForwardersInvoiceDiscrepancyReport,
        [XmlEnum("575")] InsurersInvoice,
        [XmlEnum("623")] ForwardersInvoice,
        [XmlEnum("633")] PortChargesDocuments,
        [XmlEnum("751")] InvoiceInformation,
        [XmlEnum("780")] FreightInvoice,
        [XmlEnum("817")] ClaimNotification,
        [XmlEnum("870")] ConsularInvoice,
        [XmlEnum("875")] PartialConstructionInvoice,
        [XmlEnum("876")] PartialFinalConstructionInvoice,
        [XmlEnum("877")] FinalConstructionInvoice,
        [XmlEnum("935")] CustomsInvoice
    }

    [XmlType(Namespace = XmlNs.Qdt)]
    public enum TaxTypeCodeContentType
    {
        [XmlEnum("53")] Item53,
        VAT
    }

    [XmlType(Namespace = XmlNs.Qdt)]
    public enum TaxCategoryCodeContentType
    {
        S,
        Z,
        E,
        AE,
        K,
        G,
        O,
        L,
        M,
        B
    }
}
