/*
 * Defines factory-setting byte codes for sensors. It has bit flags for which sensor kinds are
 * enabled, and per-kind sensor type numbers that each start at None = 0, so the same number names
 * a different sensor depending on the kind it belongs to.
 */
using System;

namespace TELTAVIO.Devices
{
    public static class FactorySettingsConst
    {
        //Sensor Kind  
        public const Byte SensorKind_Enabled_Preasure = 0x01;
        /// <summary>
        /// The enabled flags are single bits and can be combined, e.g. pressure with pulse gives
        /// 0x01 | 0x04 = 0x05.
        /// </summary>
        public const Byte SensorKind_Enabled_Temperature = 0x02;
        public const Byte SensorKind_Enabled_Pulse = 0x04;

        public const Byte SensorType_Preasure_None = 0;
        public const Byte SensorType_Preasure_ADC_PA9 = 1;
        public const Byte SensorType_Preasure_I2C_PR9LD = 2;
        public const Byte SensorType_Preasure_I2C_PA9LD = 3;
        public const Byte SensorType_Preasure_PR9LA = 4;
        public const Byte SensorType_Preasure_PA9LA = 5;

        public const Byte SensorType_Temperature_None = 0;
        public const Byte SensorType_Temperature_PT100 = 1;
        public const Byte SensorType_Temperature_PT100_I2C = 2;

        public const Byte SensorType_Pulse_None = 0;
        public const Byte SensorType_Pulse_EXTI1 = 1;
    }
}
