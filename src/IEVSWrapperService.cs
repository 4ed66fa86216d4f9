/*
 * Declares the WCF contract for the single operation, which may return an UnexpectedError fault.
 */
using System;
using System.ServiceModel;

using MinoTia.HL7.ITS;
using MinoTia.EVS.CTSMAPI;

namespace MinoTia.EVS.EVSWrapper
{
    [ServiceContract]
    public interface IEVSWrapperService
    {
        [OperationContract]
        [FaultContract(typeof(UnexpectedError))]
        String RequieredCNASCJAS(String codesXML);
    }
}
