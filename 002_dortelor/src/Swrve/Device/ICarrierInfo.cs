/*
 * Interface with three string getters: a carrier's name, its ISO country code and its carrier
 * code.
 */
using System;

namespace Swrve.Device
{
    public interface ICarrierInfo
    {
        String GetName();
        String GetIsoCountryCode();
        String GetCarrierCode();
    }
}
