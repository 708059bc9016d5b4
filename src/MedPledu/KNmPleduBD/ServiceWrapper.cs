/*
 * Builds a typed WCF client channel over net.tcp with transport security, and replaces each
 * operation's serializer behavior so that the operation's declared known types reach the data
 * contract serializer. ServiceWrapper builds the address, applies OperationKnownTypesBehavior to
 * the contract, and only then creates the channel, because CreateChannel opens the factory and
 * later changes to its description do not take effect. Apply works on any ContractDescription, so
 * a server endpoint's contract can use it too.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string direccion, string servicio)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress(string.Format("net.tcp://{0}/{1}", direccion, servicio)));
            OperationKnownTypesBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }

    // Hands each operation's known types (ServiceKnownType) to its serializer. Mono's formatter
    // hands them on only for asynchronous operations, so an object[] sent or received as object
    // would not pass.
    public class OperationKnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription operation;

        public OperationKnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes argument is ignored and replaced with the operation's own KnownTypes
            // list.
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
            {
                // The default behavior is removed first so that each operation keeps only one
                // serializer behavior.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new OperationKnownTypesBehavior(operation));
            }
        }
    }
}
