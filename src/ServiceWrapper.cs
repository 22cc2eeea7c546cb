/*
 * Builds the WCF pieces that the client channel and the Servidor host share: an unsecured net.tcp
 * binding, and an address ending in the contract's type name, so both ends derive the same
 * endpoint from host and port. ServiceWrapper creates a client channel to that address.
 * KnownTypesBehavior is put on every operation of an endpoint, on either side, before the endpoint
 * is used.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Canal WCF hacia el servidor de aplicaciones: net.tcp://HOST:PUERTO/ seguido del nombre del contrato.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(Binding(), Address(host, port));
            // This runs before CreateChannel so that the channel is built with the replaced
            // serializer behaviors.
            KnownTypesBehavior.Apply(factory.Endpoint);
            Channel = factory.CreateChannel();
        }

        public static NetTcpBinding Binding()
        {
            return new NetTcpBinding(SecurityMode.None);
        }

        public static string Address(string host, string port)
        {
            return "net.tcp://" + host + ":" + port + "/" + typeof(T).Name;
        }
    }

    // Entrega a los serializadores de cada operación sus ServiceKnownType, que Mono no les hace llegar.
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The operation's own known types come first, then any passed in; duplicates are not
            // removed.
            List<Type> types = new List<Type>(operation.KnownTypes);
            if (knownTypes != null)
                types.AddRange(knownTypes);
            return base.CreateSerializer(type, name, ns, types);
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription op in endpoint.Contract.Operations)
            {
                // The default behavior is removed first, so each operation keeps a single
                // serializer behavior, this one.
                op.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                op.Behaviors.Add(new KnownTypesBehavior(op));
            }
        }
    }
}
