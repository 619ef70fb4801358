// Stand-ins for third-party libraries and devices that no registry serves (see README, "Stand-ins").
