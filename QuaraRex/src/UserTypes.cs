/*
 * User roles with fixed numeric values; Administrator is zero, the default.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace QuaraRex
{
    public enum UserTypes
    {
        Administrator = 0,
        MOT = 1,
        Mechanic = 2,
        Accounts = 3
    }
}
