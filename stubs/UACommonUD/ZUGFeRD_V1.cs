// Replacement for the product's ZUGFeRD 1.0 XML classes: only the members the SDK uses, mapped to the real
// element names and namespaces.
using System.Xml.Serialization;

namespace Dralalio.UACommonUD.ZUGFeRD_V1
{
    internal static class XmlNs
    {
        public const string Rsm = "urn:ferd:CrossIndustryDocument:invoice:1p0";
        public const string Ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:12";
        public const string Udt = "urn:un:unece:uncefact:data:standard:UnqualifiedDataType:15";
    }

    [XmlRoot("CrossIndustryDocument", Namespace = XmlNs.Rsm)]
    [XmlType(Namespace = XmlNs.Rsm)]
    public class CrossIndustryDocumentType
    {
        public ExchangedDocumentContextType SpecifiedExchangedDocumentContext { get; set; }
        public ExchangedDocumentType HeaderExchangedDocument { get; set; }
        public SupplyChainTradeTransactionType SpecifiedSupplyChainTradeTransaction { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class ExchangedDocumentContextType
    {
        [XmlElement("GuidelineSpecifiedDocumentContextParameter")]
        public DocumentContextParameterType[] GuidelineSpecifiedDocumentContextParameter { get; set; }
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
        [XmlElement("ApplicableSupplyChainTradeAgreement")]
        public SupplyChainTradeAgreementType[] ApplicableSupplyChainTradeAgreement { get; set; }

        public SupplyChainTradeSettlementType ApplicableSupplyChainTradeSettlement { get; set; }

        [XmlElement("IncludedSupplyChainTradeLineItem")]
        public SupplyChainTradeLineItemType[] IncludedSupplyChainTradeLineItem { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class SupplyChainTradeAgreementType
    {
        public TradePartyType SellerTradeParty { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradePartyType
    {
        public TextType Name { get; set; }
        public TradeAddressType PostalTradeAddress { get; set; }

        [XmlElement("SpecifiedTaxRegistration")]
        public TaxRegistrationType[] SpecifiedTaxRegistration { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeAddressType
    {
        [XmlElement("PostcodeCode")]
        public CodeType[] PostcodeCode { get; set; }

        public TextType LineOne { get; set; }
        public TextType CityName { get; set; }
        public CountryIDType CountryID { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TaxRegistrationType
    {
        public IDType ID { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class SupplyChainTradeSettlementType
    {
        public CodeType InvoiceCurrencyCode { get; set; }

        [XmlElement("SpecifiedTradeSettlementPaymentMeans")]
        public TradeSettlementPaymentMeansType[] SpecifiedTradeSettlementPaymentMeans { get; set; }

        [XmlElement("ApplicableTradeTax")]
        public TradeTaxType[] ApplicableTradeTax { get; set; }

        [XmlElement("SpecifiedTradeAllowanceCharge")]
        public TradeAllowanceChargeType[] SpecifiedTradeAllowanceCharge { get; set; }

        [XmlElement("SpecifiedLogisticsServiceCharge")]
        public LogisticsServiceChargeType[] SpecifiedLogisticsServiceCharge { get; set; }

        public TradeSettlementMonetarySummationType SpecifiedTradeSettlementMonetarySummation { get; set; }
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
        [XmlElement("CalculatedAmount")]
        public AmountType[] CalculatedAmount { get; set; }

        public TaxTypeCodeType TypeCode { get; set; }

        [XmlElement("BasisAmount")]
        public AmountType[] BasisAmount { get; set; }

        [XmlElement("AllowanceChargeBasisAmount")]
        public AmountType[] AllowanceChargeBasisAmount { get; set; }

        public TaxCategoryCodeType CategoryCode { get; set; }
        public PercentType ApplicablePercent { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeAllowanceChargeType
    {
        public IndicatorType ChargeIndicator { get; set; }
        public AmountType BasisAmount { get; set; }

        [XmlElement("ActualAmount")]
        public AmountType[] ActualAmount { get; set; }

        public TextType Reason { get; set; }

        [XmlElement("CategoryTradeTax")]
        public TradeTaxType[] CategoryTradeTax { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class LogisticsServiceChargeType
    {
        [XmlElement("Description")]
        public TextType[] Description { get; set; }

        [XmlElement("AppliedAmount")]
        public AmountType[] AppliedAmount { get; set; }

        [XmlElement("AppliedTradeTax")]
        public TradeTaxType[] AppliedTradeTax { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeSettlementMonetarySummationType
    {
        [XmlElement("LineTotalAmount")]
        public AmountType[] LineTotalAmount { get; set; }

        [XmlElement("ChargeTotalAmount")]
        public AmountType[] ChargeTotalAmount { get; set; }

        [XmlElement("AllowanceTotalAmount")]
        public AmountType[] AllowanceTotalAmount { get; set; }

        [XmlElement("TaxBasisTotalAmount")]
        public AmountType[] TaxBasisTotalAmount { get; set; }

        [XmlElement("TaxTotalAmount")]
        public AmountType[] TaxTotalAmount { get; set; }

        [XmlElement("GrandTotalAmount")]
        public AmountType[] GrandTotalAmount { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class SupplyChainTradeLineItemType
    {
        public SupplyChainTradeSettlementType SpecifiedSupplyChainTradeSettlement { get; set; }
        public TradeProductType SpecifiedTradeProduct { get; set; }
    }

    [XmlType(Namespace = XmlNs.Ram)]
    public class TradeProductType
    {
        [XmlElement("Name")]
        public TextType[] Name { get; set; }
    }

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

    public class CodeType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class CountryIDType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class TaxTypeCodeType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class TaxCategoryCodeType
    {
        [XmlText]
        public string Value { get; set; }
    }

    public class PercentType
    {
        [XmlText]
        public decimal Value { get; set; }
    }

    public class AmountType
    {
        [XmlText]
        public decimal Value { get; set; }
    }
}
