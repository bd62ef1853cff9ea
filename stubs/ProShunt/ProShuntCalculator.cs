// Stand-in for proShunt, the shunt calculation program and its web service, which can't be had here.
// It sizes a shunt plainly: the primary flow from the heat balance, the control valve from a standard
// kvs series with kv = 3.6 x flow[l/s] / sqrt(dp[Pa] / 100000), the valve figures of the shunt's
// valve type, and a product ID from the valve size and hand.
using System;
using System.Globalization;

namespace ProShunt
{
    public class ShuntCalculationRequest
    {
        public double SecFlow_ls { get; set; }
        public double SecDeltaT { get; set; }
        public double PrimDeltaT { get; set; }
        /// <summary>
        /// Driving pressure that the primary circuit offers at the shunt.
        /// </summary>
        public double AvailablePressure_Pa { get; set; }
        /// <summary>
        /// 0 control and balancing valve, 1 adjustable, 2 PICV.
        /// </summary>
        public int ValveType { get; set; }
        public bool RightHand { get; set; }
    }

    public class ShuntCalculationResult
    {
        public string ProductId { get; set; }
        public string UserCode { get; set; }
        public double PrimFlow_ls { get; set; }
        public double Kvs { get; set; }
        public double KvAtMinDp { get; set; }
        public double KvAtMaxDp { get; set; }
        public double BalancingKvAtMinDp { get; set; }
        public double BalancingKvAtMaxDp { get; set; }
        /// <summary>
        /// Driving pressure the shunt needs at least: that of the open control valve at the flow.
        /// </summary>
        public double MinDrivingPressure_Pa { get; set; }
        public int DpMin_Pa { get; set; }
        public int DpMax_Pa { get; set; }
    }

    public static class ProShuntCalculator
    {
        private static readonly double[] KvsSeries = { 1.0, 1.6, 2.5, 4.0, 6.3, 10, 16, 25, 40, 63 };
        private static readonly int[] ValveSizes = { 15, 15, 15, 20, 25, 32, 40, 50, 65, 80 };
        private static readonly string[] ValveTypeCodes = { "CB", "AD", "PI" };

        /// <summary>
        /// Sizes the shunt, or gives null when it can't be sized: no flow, no temperature difference,
        /// no driving pressure, an unknown valve type or a flow beyond the largest valve.
        /// </summary>
        public static ShuntCalculationResult Calculate(ShuntCalculationRequest request)
        {
            if (!(request.SecFlow_ls > 0 && request.SecDeltaT > 0 && request.PrimDeltaT > 0 && request.AvailablePressure_Pa > 0)
                || request.ValveType < 0 || request.ValveType >= ValveTypeCodes.Length)
            {
                return null;
            }
            double primFlow = request.SecFlow_ls * request.SecDeltaT / request.PrimDeltaT;
            double kvRequired = Kv(primFlow, request.AvailablePressure_Pa);
            int size = Array.FindIndex(KvsSeries, kvs => kvs >= kvRequired);
            if (size < 0)
            {
                return null;
            }
            double valveKvs = KvsSeries[size];
            double minDrivingPressure = 100000 * Math.Pow(3.6 * primFlow / valveKvs, 2);
            var result = new ShuntCalculationResult
            {
                ProductId = string.Format(CultureInfo.InvariantCulture, "SIE-{0}-DN{1}-KVS{2:0.0}-{3}", ValveTypeCodes[request.ValveType], ValveSizes[size], valveKvs, request.RightHand ? "R" : "L"),
                UserCode = "SH-DN" + ValveSizes[size],
                PrimFlow_ls = primFlow,
                Kvs = valveKvs,
                MinDrivingPressure_Pa = minDrivingPressure
            };
            switch (request.ValveType)
            {
                case 2:
                    // A PICV works between the pressure its open valve needs and the one offered.
                    result.DpMin_Pa = (int)Math.Ceiling(minDrivingPressure);
                    result.DpMax_Pa = (int)Math.Floor(request.AvailablePressure_Pa);
                    break;
                case 1:
                    // An adjustable valve is open at the lowest driving pressure and set to the
                    // required kv at the offered one.
                    result.KvAtMinDp = valveKvs;
                    result.KvAtMaxDp = kvRequired;
                    break;
                default:
                    // The balancing valve, of the same size, is open at the lowest driving pressure
                    // and takes the excess over the control valve at the offered one.
                    result.BalancingKvAtMinDp = valveKvs;
                    result.BalancingKvAtMaxDp = Math.Min(valveKvs, Kv(primFlow, request.AvailablePressure_Pa - minDrivingPressure));
                    break;
            }
            return result;
        }

        /// <summary>
        /// The product ID of the same shunt with the other hand, or null for an unknown product.
        /// </summary>
        public static string OtherHandProductId(string productId)
        {
            if (productId == null || !(productId.EndsWith("-L") || productId.EndsWith("-R")))
            {
                return null;
            }
            return productId.Substring(0, productId.Length - 1) + (productId.EndsWith("L") ? "R" : "L");
        }

        private static double Kv(double flow_ls, double dp_Pa)
        {
            return 3.6 * flow_ls / Math.Sqrt(dp_Pa / 100000);
        }
    }
}
