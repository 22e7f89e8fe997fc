/*
 * A SOAP client proxy built on SoapHttpClientProtocol that exposes seven operations on one web
 * service: RegDevice, Licencas, Licenca, Licenca_dis, Licencas_c, AplicacoesImagens,
 * AplicacoesLicenca and Licenca_ck. Each operation has three forms. The synchronous method passes
 * its arguments to Invoke and casts the first element of the returned array. The Begin method
 * starts the same call through BeginInvoke, and the End method finishes it through EndInvoke with
 * the same cast. The attribute on each synchronous method sets the SOAP action, the request and
 * response namespaces and the document/literal wrapped style. BeginInvoke finds that attribute
 * through the operation name string, so the name and the method must stay in step. The only state
 * is the endpoint that the constructor sets.
 */
namespace AllaVo.pt.jalridor.wslicencas {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using System.Data;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="wsLicencasSoap", Namespace="http://jalridor.pt/")]
    public class wsLicencas : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public wsLicencas() {
            // Every call on this instance goes to this endpoint, unless Url is changed before the
            // call.
            this.Url = "http://wslicencas.jalridor.example/wsLicencas.asmx";
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/RegDevice" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RegDevice(string i1, string i2, string i3, string i4, string ap_i, string cl_i) {
            // Arguments are packed in parameter order, and that order must match the service's
            // message parts. Invoke blocks until the reply arrives, and a SOAP fault is raised as
            // an exception instead of being returned.
            object[] results = this.Invoke("RegDevice", new object[] {
                        i1,
                        i2,
                        i3,
                        i4,
                        ap_i,
                        cl_i});
            // The reply's return value is element 0, and the cast throws if the service sends some
            // other type.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRegDevice(string i1, string i2, string i3, string i4, string ap_i, string cl_i, System.AsyncCallback callback, object asyncState) {
            // Returns at once without waiting for the reply. The callback, if given, runs when the
            // call completes, and asyncState comes back through the IAsyncResult.
            return this.BeginInvoke("RegDevice", new object[] {
                        i1,
                        i2,
                        i3,
                        i4,
                        ap_i,
                        cl_i}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndRegDevice(System.IAsyncResult asyncResult) {
            // Blocks until the call begun by BeginRegDevice finishes, and rethrows any failure
            // from it. The asyncResult must be the one that call returned.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/Licencas" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet Licencas(string i, int p) {
            // The reply is deserialized into a DataSet, so its tables and columns are whatever the
            // service defines.
            object[] results = this.Invoke("Licencas", new object[] {
                        i,
                        p});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLicencas(string i, int p, System.AsyncCallback callback, object asyncState) {
            // Uses the same operation name as Licencas, so the message is built from the same
            // attribute.
            return this.BeginInvoke("Licencas", new object[] {
                        i,
                        p}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Data.DataSet EndLicencas(System.IAsyncResult asyncResult) {
            // Pairs only with a result from BeginLicencas, since a result from another Begin
            // method would be cast to the wrong reply shape.
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/Licenca" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet Licenca(string i, int p) {
            // Same argument shape as Licencas (a string and an int), but a separate operation with
            // its own SOAP action.
            object[] results = this.Invoke("Licenca", new object[] {
                        i,
                        p});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLicenca(string i, int p, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Licenca", new object[] {
                        i,
                        p}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Data.DataSet EndLicenca(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/Licenca_dis" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet Licenca_dis(string i, int p) {
            // Another string-and-int query, sent to the Licenca_dis operation and returned as a
            // DataSet.
            object[] results = this.Invoke("Licenca_dis", new object[] {
                        i,
                        p});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLicenca_dis(string i, int p, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Licenca_dis", new object[] {
                        i,
                        p}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Data.DataSet EndLicenca_dis(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/Licencas_c" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet Licencas_c(string c, int p) {
            // Uses the same argument pattern as Licencas, but the first argument is named c and
            // not i.
            object[] results = this.Invoke("Licencas_c", new object[] {
                        c,
                        p});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLicencas_c(string c, int p, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Licencas_c", new object[] {
                        c,
                        p}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Data.DataSet EndLicencas_c(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/AplicacoesImagens" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet AplicacoesImagens(int p) {
            // The only operation that takes just the integer argument and no string.
            object[] results = this.Invoke("AplicacoesImagens", new object[] {
                        p});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAplicacoesImagens(int p, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AplicacoesImagens", new object[] {
                        p}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Data.DataSet EndAplicacoesImagens(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/AplicacoesLicenca" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet AplicacoesLicenca(string i, int p) {
            // Sends a string and an int like the licence queries, and returns the reply as a
            // DataSet.
            object[] results = this.Invoke("AplicacoesLicenca", new object[] {
                        i,
                        p});
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAplicacoesLicenca(string i, int p, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AplicacoesLicenca", new object[] {
                        i,
                        p}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Data.DataSet EndAplicacoesLicenca(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://jalridor.pt/Licenca_ck" , RequestNamespace="http://jalridor.pt/", ResponseNamespace="http://jalridor.pt/" , Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Licenca_ck(string i, string ap_i, int p) {
            // Takes the extra ap_i argument that RegDevice also has, placed between i and p in the
            // message.
            object[] results = this.Invoke("Licenca_ck", new object[] {
                        i,
                        ap_i,
                        p});
            // Unboxes the reply to bool, so a missing or null return value throws instead of
            // giving false.
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginLicenca_ck(string i, string ap_i, int p, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Licenca_ck", new object[] {
                        i,
                        ap_i,
                        p}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndLicenca_ck(System.IAsyncResult asyncResult) {
            // Same unboxing as Licenca_ck. The asyncResult must come from BeginLicenca_ck.
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }
}
