namespace wpfDoctorApp.svcmaster {
    using System;
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="users", Namespace="http://schemas.datacontract.org/2004/07/wpfDoctorApp.svcmaster")]
    public partial class users {
        
        /// <summary>
        /// The contract name and namespace above must equal the service's for
        /// DataContractSerializer to match the elements. A DataMember without a Name goes over the
        /// wire under the property's own name, so renaming a property changes the message.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string code { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string pass { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="images", Namespace="http://schemas.datacontract.org/2004/07/wpfDoctorApp.svcmaster")]
    public partial class images {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string address { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string date { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string time { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] bytes { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool is_report { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string code_reserved { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Patient", Namespace="http://schemas.datacontract.org/2004/07/wpfDoctorApp.svcmaster")]
    public partial class Patient {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long id { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string code { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string code_meli { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string f_name { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string f_family { get; set; }
        
        /// <summary>
        /// This name is sent as spelled here. Renaming it to read better would no longer match the
        /// service's member.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string addrtess_report { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string comment { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string date { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string time { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string doctor_code { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool is_have_report { get; set; }
        
        /// <summary>
        /// DataContractSerializer does not run constructors, so this stays null when the message
        /// carries no files element. Callers should not assume an empty list.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Collections.Generic.List<wpfDoctorApp.svcmaster.images> files { get; set; }
        
        // Kept on the patient by ui_patient between right-button drags; not sent.
        public double LastContrastX { get; set; }
        
        public double LastContrastY { get; set; }
    }
    
    public partial class IserviceMasterClient : System.ServiceModel.ClientBase<wpfDoctorApp.svcmaster.IserviceMaster>, wpfDoctorApp.svcmaster.IserviceMaster {
        
        /// <summary>
        /// Nothing here supplies a default binding or address. Both must match the service
        /// endpoint, or the first call fails.
        /// </summary>
        public IserviceMasterClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Collections.Generic.Dictionary<string, byte[]> LoadMasterFile(System.Collections.Generic.Dictionary<string, string> dic_version) {
            // The first call opens the channel. After a communication fault the client is Faulted
            // and must be replaced, not reused.
            return base.Channel.LoadMasterFile(dic_version);
        }
        
        public string check_doctor(string code, string pass) {
            return base.Channel.check_doctor(code, pass);
        }
        
        public System.Collections.Generic.List<wpfDoctorApp.svcmaster.Patient> load_patients(System.Collections.Generic.List<wpfDoctorApp.svcmaster.users> lstUsers, string report_date_last) {
            return base.Channel.load_patients(lstUsers, report_date_last);
        }
        
        public System.Collections.Generic.List<wpfDoctorApp.svcmaster.images> load_patient_Files(System.Collections.Generic.List<wpfDoctorApp.svcmaster.users> lstUsers, wpfDoctorApp.svcmaster.Patient _patient) {
            return base.Channel.load_patient_Files(lstUsers, _patient);
        }
        
        public System.Collections.Generic.List<wpfDoctorApp.svcmaster.Patient> search_patient_From_server(System.Collections.Generic.List<wpfDoctorApp.svcmaster.users> lstUsers, string search, string top) {
            return base.Channel.search_patient_From_server(lstUsers, search, top);
        }
    }
}
