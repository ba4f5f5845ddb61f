#pragma warning disable 1591

namespace Ui.ServiceReferenceSentryServer {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RuleTypeEnum", Namespace="http://schemas.datacontract.org/2004/07/VALRADOR.Sentry.DataContracts")]
    public enum RuleTypeEnum : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SingleDownload = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AlarmedVideos = 1,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RepeatTypeEnum", Namespace="http://schemas.datacontract.org/2004/07/VALRADOR.Sentry.DataContracts")]
    public enum RepeatTypeEnum : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Never = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Daily = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Weekly = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Monthly = 3,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Continous = 4,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PriorityTypeEnum", Namespace="http://schemas.datacontract.org/2004/07/VALRADOR.Sentry.DataContracts")]
    public enum PriorityTypeEnum : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Immediate = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        High = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Medium = 2,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Low = 3,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BusStatus", Namespace="http://schemas.datacontract.org/2004/07/VALRADOR.Sentry.DataContracts")]
    public enum BusStatus : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Alive = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Dormant = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 2,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SettingRequestResult", Namespace="http://schemas.datacontract.org/2004/07/VALRADOR.Sentry.DataContracts")]
    public enum SettingRequestResult : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Not_Set = 1,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Access_Denied = 2,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReferenceSentryServer.IBusServices")]
    public interface IBusServices {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBusServices/GetBusesByGroupId", ReplyAction="http://tempuri.org/IBusServices/GetBusesByGroupIdResponse")]
        BusGetBusesByGroupIdResponse GetBusesByGroupId(BusGetBusesByGroupIdRequest reqest);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBusServices/GetAllBusesWithLocation", ReplyAction="http://tempuri.org/IBusServices/GetAllBusesWithLocationResponse")]
        BusGetAllBusesWithLocationResponse GetAllBusesWithLocation(GetAllBusesWithLocationRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBusServices/GetSimpleBusList", ReplyAction="http://tempuri.org/IBusServices/GetSimpleBusListResponse")]
        GetSimpleBusListResponse GetSimpleBusList(GetSimpleBusListRequest request);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReferenceSentryServer.IRuleServices")]
    public interface IRuleServices {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRuleServices/GetAllRules", ReplyAction="http://tempuri.org/IRuleServices/GetAllRulesResponse")]
        RuleGetAllRulesResponse GetAllRules(RuleGetAllRulesRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRuleServices/AddRule", ReplyAction="http://tempuri.org/IRuleServices/AddRuleResponse")]
        RuleAddRuleResponse AddRule(RuleAddRuleRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRuleServices/DeleteRule", ReplyAction="http://tempuri.org/IRuleServices/DeleteRuleResponse")]
        RuleDeleteRuleResponse DeleteRule(RuleDeleteRuleRequest request);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRuleServices/EditRule", ReplyAction="http://tempuri.org/IRuleServices/EditRuleResponse")]
        RuleEditRuleResponse EditRule(RuleEditRuleRequest request);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReferenceSentryServer.IGpsHistoryServices")]
    public interface IGpsHistoryServices {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGpsHistoryServices/GetGpsHistoryForBusAndTime", ReplyAction="http://tempuri.org/IGpsHistoryServices/GetGpsHistoryForBusAndTimeResponse")]
        GpsHistoryServiceGetHistoryForBusAndTimeResponse GetGpsHistoryForBusAndTime(GpsHistoryServiceGetHistoryForBusAndTimeRequest request);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReferenceSentryServer.IFileServices")]
    public interface IFileServices {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileServices/GetFilesForRuleGroup", ReplyAction="http://tempuri.org/IFileServices/GetFilesForRuleGroupResponse")]
        FileGetFilesForRuleGroupResponse GetFilesForRuleGroup(FileGetFilesForRuleGroupRequest response);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileServices/GetAllFilesAndPendingDownloads", ReplyAction="http://tempuri.org/IFileServices/GetAllFilesAndPendingDownloadsResponse")]
        GetAllFilesAndPendingDownloadsResponse GetAllFilesAndPendingDownloads(GetAllFilesAndPendingDownloadsRequest request);
    }
}

#pragma warning restore 1591
