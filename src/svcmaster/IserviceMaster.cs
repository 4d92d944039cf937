namespace wpfDoctorApp.svcmaster {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="svcmaster.IserviceMaster")]
    public interface IserviceMaster {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IserviceMaster/LoadMasterFile", ReplyAction="http://tempuri.org/IserviceMaster/LoadMasterFileResponse")]
        System.Collections.Generic.Dictionary<string, byte[]> LoadMasterFile(System.Collections.Generic.Dictionary<string, string> dic_version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IserviceMaster/check_doctor", ReplyAction="http://tempuri.org/IserviceMaster/check_doctorResponse")]
        string check_doctor(string code, string pass);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IserviceMaster/load_patients", ReplyAction="http://tempuri.org/IserviceMaster/load_patientsResponse")]
        System.Collections.Generic.List<wpfDoctorApp.svcmaster.Patient> load_patients(System.Collections.Generic.List<wpfDoctorApp.svcmaster.users> lstUsers, string report_date_last);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IserviceMaster/load_patient_Files", ReplyAction="http://tempuri.org/IserviceMaster/load_patient_FilesResponse")]
        System.Collections.Generic.List<wpfDoctorApp.svcmaster.images> load_patient_Files(System.Collections.Generic.List<wpfDoctorApp.svcmaster.users> lstUsers, wpfDoctorApp.svcmaster.Patient _patient);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IserviceMaster/search_patient_From_server", ReplyAction="http://tempuri.org/IserviceMaster/search_patient_From_serverResponse")]
        System.Collections.Generic.List<wpfDoctorApp.svcmaster.Patient> search_patient_From_server(System.Collections.Generic.List<wpfDoctorApp.svcmaster.users> lstUsers, string search, string top);
    }
}
