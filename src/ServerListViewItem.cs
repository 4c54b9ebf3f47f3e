using System.Windows.Controls;
using System.Windows;
using FleetCommon;

namespace FleetServerManager
{
}
